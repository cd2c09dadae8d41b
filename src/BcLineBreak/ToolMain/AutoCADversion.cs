using System;

namespace BcLineBreak.ToolMain
{
    // Klasse für die Angabe der Produktversion für den Updatschecker
    public static class AutoCADversion
    {
        // Bricscad
        public const string Version = "V14.000";
    }
}
