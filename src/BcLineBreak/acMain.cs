using Bricscad.ApplicationServices;
using Bricscad.EditorInput;
using Teigha.DatabaseServices;

namespace acMain
{
    /// <summary>
    /// Base class of the command classes; _myInit takes the document, database and editor of the
    /// active drawing into mInitialize.
    /// </summary>
    class acMain
    {
        internal static class mInitialize
        {
            internal static Document _doc;
            internal static Database _db;
            internal static Editor _ed;
        }

        internal static void _myInit()
        {
            mInitialize._doc = Application.DocumentManager.MdiActiveDocument;
            mInitialize._db = mInitialize._doc.Database;
            mInitialize._ed = mInitialize._doc.Editor;
        }
    }
}
