using Bricscad.Runtime;

using BcLineBreak.ToolMain;

namespace BcLineBreak
{
    /// <summary>
    /// The plug-in's start: the host calls Initialize on load and the command methods by their names.
    /// </summary>
    public class Commands : IExtensionApplication
    {
        public void Initialize()
        {
            LanguageHandling.SetCurrentLanguageRessources();
        }

        public void Terminate()
        {
        }

        [CommandMethod("BCLINEBREAK")]
        public void LineBreak()
        {
            Tool.RunLineBreakUser(false);
        }

        [CommandMethod("BCLINEBREAKV")]
        public void LineBreakVertical()
        {
            Tool.RunLineBreakUser(true);
        }
    }
}
