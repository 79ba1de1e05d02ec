/*
 * Pairs a scenario name with the integer score given to it.
 */
namespace GalleRex
{
    public class E2EScenarioItemResult
    {
        public string ScenarioName { get; set; }
        public int Score { get; set; }
    }
}
