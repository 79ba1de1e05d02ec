using System;

namespace GalleRex.Code.DTOModel
{
    /// <summary>
    /// Colour a requisite type takes in the HTML report: Orange goes to the warning list, Red to
    /// the error list. The report reads the first constructor argument of the first custom
    /// attribute of the type, so this must be the only (or first) attribute on it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class LevelAlertReqAttribute : Attribute
    {
        public LevelAlertReqAttribute(AlertColor alertColor)
        {
            AlertColor = alertColor;
        }

        public AlertColor AlertColor { get; }
    }
}
