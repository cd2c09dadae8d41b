// Stand-in for the CAD program's Bricscad.ApplicationServices and Bricscad.Runtime: one drawing, open
// from the start; the host part that loads plug-ins and runs their commands is the example's.
using System;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;

namespace Bricscad.ApplicationServices
{
    public static class Application
    {
        public static DocumentCollection DocumentManager { get; } = new DocumentCollection();
    }

    public class DocumentCollection
    {
        public Document MdiActiveDocument { get; } = new Document();
    }

    public class Document
    {
        internal Document() { Editor = new Editor(Database); }

        public Database Database { get; } = new Database();
        public Editor Editor { get; }
    }
}

namespace Bricscad.Runtime
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class CommandMethodAttribute : Attribute
    {
        public CommandMethodAttribute(string globalName) { GlobalName = globalName; }

        public string GlobalName { get; }
    }

    public interface IExtensionApplication
    {
        void Initialize();
        void Terminate();
    }
}
