/*
 * Supplies a fixed table of scenario scores and the day's experience index. GetScenariosDetail
 * builds one static list of ten named scenarios on its first call and returns that same instance
 * afterwards, so every caller shares it. GetIndex gathers two numeric limits from resources, two
 * URLs and a flag from AppConfigManager, and the machine name. It then passes them, with the
 * caller's country, office, user and machine id, to ConfigurationCacheManager, which produces the
 * value.
 */
namespace GalleRex
{
    using GalleRex.Code;
    using GalrolixExperienceCommon.Code;
    using System;
    using System.Collections.Generic;
    using GalleRex.Properties;

    public class GalleRexCalculator
    {

        /// <summary>
        /// Null until GetScenariosDetail first runs; from then on it holds the cached list.
        /// </summary>
        private static List<E2EScenarioItemResult> _scenariosDetail;

        /// <summary>
        /// Function to get the fixed list of scenario scores.
        /// </summary>
        /// <returns></returns>
        public static List<E2EScenarioItemResult> GetScenariosDetail()
        {
            if (_scenariosDetail == null)
            {
                _scenariosDetail = new List<E2EScenarioItemResult>();
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName="Login",Score=4});
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Open Case", Score = 6 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Open Calendar", Score = 5 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Open Document", Score = 9 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Compile Document", Score = 7 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Compile Email", Score = 8 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Save Document", Score = 10 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Save Appoointment", Score = 3 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Save Task", Score = 9 });
                _scenariosDetail.Add(new E2EScenarioItemResult() { ScenarioName = "Save Activity", Score = 7 });
            }
            // The cached instance itself is returned, so an item a caller adds or changes is seen
            // by every later caller.
            return _scenariosDetail;
        }


        /// <summary>
        /// Function to get today's Experience Index for the user, office and machine.
        /// </summary>
        /// <returns></returns>
        public static int GetIndex(string countryCode, string officeName, string userName, string machineId)
        {
            // GetString returns null for a missing resource, which Convert.ToInt32 turns into 0.
            // Text that is not an integer throws FormatException.
            int incorrectAttemptNumberMinutes = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.INCORRECTATTEMPTNUMBERMINUTES.ToString()));
            // The same conversion applies to the ceiling on incorrect attempts. Both numbers go to
            // the cache manager unchanged.
            int maxIncorrectAttemptNumber = Convert.ToInt32(Properties.Resources.ResourceManager.GetString(EnKeyResource.MAXNUMBERINCORRECTATTEMPT.ToString()));
            string urlwebapi = AppConfigManager.URLGETKEYWEBAPI;
            string urlmart = AppConfigManager.URLGETKEI;
            string hostname = ClientMachineInfo.GetMachineName();
            // The returned index is whatever the cache manager gives back; this method adds no
            // checks of its own.
            return ConfigurationCacheManager.GetKeiValuebyUserNameOfficeToday(countryCode, officeName, userName, machineId, incorrectAttemptNumberMinutes, maxIncorrectAttemptNumber, urlwebapi, urlmart, hostname, AppConfigManager.FORDEV_NOENCRYPT);
        }
    }
}
