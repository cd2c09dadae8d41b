using System;
using System.IO;
using System.Linq;
using System.Threading;
using Microsoft.Win32;
using Bricscad.ApplicationServices;
using Teigha.DatabaseServices;
using Xunit;

namespace BcLineBreak.Tests
{
    // One class, so that the tests, which share the host's one drawing and standard input, run one at a time.
    public class CommandTests
    {
        /// <summary>
        /// Grid runs along y = 0 and the other three cross it at x = 20, 50 and 80; NearEnd crosses
        /// only 1 unit from its own start.
        /// </summary>
        const string Grid = "0,0 120,0", Vertical = "20,-10 20,10", Slanted = "40,-10 60,10", NearEnd = "80,-1 80,30";
        /// <summary>
        /// Lies on Grid, while every other line is at least 30 away, so only Grid falls within the
        /// editor's pick distance of 1.
        /// </summary>
        const string Pick = "110,0\n";

        readonly Commands plugin = new Commands();

        // Draws the polylines in place of what the drawing held, runs the command with the answers on
        // standard input and returns the polylines of the current space afterwards.
        static string[] Run(Action command, string answers, params string[] drawing)
        {
            Database db = Application.DocumentManager.MdiActiveDocument.Database;
            using (Transaction tr = db.TransactionManager.StartTransaction())
            {
                BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
                // The ids are copied first, so erasing does not change the collection being
                // enumerated.
                foreach (ObjectId id in space.ToList())
                    tr.GetObject(id, OpenMode.ForWrite).Erase(true);
                foreach (string line in drawing)
                {
                    Polyline polyline = Program.ParsePolyline(line);
                    space.AppendEntity(polyline);
                    tr.AddNewlyCreatedDBObject(polyline, true);
                }
                tr.Commit();
            }
            // The editor's prompts read these answers line by line; once they run out, ReadLine
            // gives null, which the prompts take as a cancel.
            Console.SetIn(new StringReader(answers));
            command();
            using (Transaction tr = db.TransactionManager.StartTransaction())
                return ((BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead)).Select(id => Program.Format((Curve)tr.GetObject(id, OpenMode.ForRead))).ToArray();
        }

        [Fact]
        public void BreakCutsEveryCrossingWhereTheGapFits()
        {
            // With width 4 each cut leaves 2 on either side of the crossing: Vertical loses y -2
            // to 2, and Slanted loses 2 along its diagonal, 2/√2 ≈ 1.414 in both x and y around
            // (50,0). NearEnd, whose start is only 1 from its crossing, stays whole, as does Grid.
            // Equivalent ignores the order of the pieces, and strict mode fails on any extra
            // polyline.
            Assert.Equivalent(new[] { Grid, NearEnd, "20,-10 20,-2", "20,2 20,10", "40,-10 48.586,-1.414", "51.414,1.414 60,10" },
                Run(plugin.LineBreak, "4\n" + Pick, Grid, Vertical, Slanted, NearEnd), true);
        }

        [Fact]
        public void BreakVerticalCutsOnlyVerticalCrossings()
        {
            // Same drawing and answers as above, but Slanted now stays whole and only the cut of
            // Vertical remains.
            Assert.Equivalent(new[] { Grid, Slanted, NearEnd, "20,-10 20,-2", "20,2 20,10" },
                Run(plugin.LineBreakVertical, "4\n" + Pick, Grid, Vertical, Slanted, NearEnd), true);
        }

        [Fact]
        public void InitializeTakesTheLanguageFromTheProductKey()
        {
            foreach (string language in new[] { "en:409", "de:407" })
            {
                // The key is created before it is set, so these cases cover keys that exist,
                // unlike the missing one below.
                string key = @"Software\CadHost\Test\" + language;
                Registry.CurrentUser.CreateSubKey(key).Close();
                HostApplicationServices.Current.RegistryProductRootKey = key;
                plugin.Initialize();
                Assert.Equal(language.Substring(0, 2), Thread.CurrentThread.CurrentUICulture.Name);
            }
            // A product key missing from the registry falls back to English.
            HostApplicationServices.Current.RegistryProductRootKey = @"Software\CadHost\Test\missing";
            plugin.Initialize();
            Assert.Equal("en", Thread.CurrentThread.CurrentUICulture.Name);
        }

        [Fact]
        public void WidthPromptRefusesZeroAndNegativeAndReusesTheSavedWidth()
        {
            string[] cut = { Grid, "20,-10 20,-3", "20,3 20,10" };
            // Zero and -2 are refused and asked again; 6 is taken, giving a gap from y -3 to 3.
            Assert.Equivalent(cut, Run(plugin.LineBreak, "0\n-2\n6\n" + Pick, Grid, Vertical), true);
            // Cancel at the width prompt: nothing changes and the saved width stays.
            Assert.Equivalent(new[] { Grid, Vertical }, Run(plugin.LineBreak, "", Grid, Vertical), true);
            // The empty answer takes the offered default, the 6 saved by the first run, so the cut
            // is the same.
            Assert.Equivalent(cut, Run(plugin.LineBreak, "\n" + Pick, Grid, Vertical), true);
        }

        [Fact]
        public void PickOnEmptySpaceChangesNothing()
        {
            // 60,50 lies more than 1 from both lines, so the pick finds nothing and the drawing
            // stays as it was drawn.
            Assert.Equivalent(new[] { Grid, Vertical }, Run(plugin.LineBreak, "4\n60,50\n", Grid, Vertical), true);
        }
    }
}
