// The host's part, in place of the CAD program: draws the polylines of a drawing file, sets the
// product registry key, loads the plug-in as the host does and runs the commands typed on standard
// input, printing the polylines of the current space after each.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.Win32;
using Bricscad.ApplicationServices;
using Bricscad.Runtime;
using Teigha.DatabaseServices;
using Teigha.Geometry;

public static class Program
{
    static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

    // Arguments: the drawing file, one polyline a line ("x,y x,y ..."), and optionally the product key.
    static void Main(string[] args)
    {
        Database db = Application.DocumentManager.MdiActiveDocument.Database;
        using (Transaction tr = db.TransactionManager.StartTransaction())
        {
            BlockTableRecord space = (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForWrite);
            foreach (string line in File.ReadAllLines(args[0]).Where(l => l.Trim() != ""))
            {
                Polyline polyline = ParsePolyline(line);
                space.AppendEntity(polyline);
                tr.AddNewlyCreatedDBObject(polyline, true);
            }
            tr.Commit();
        }

        string productKey = args.Length > 1 ? args[1] : @"Software\CadHost\R1\en:409";
        Registry.CurrentUser.CreateSubKey(productKey).Close();
        HostApplicationServices.Current.RegistryProductRootKey = productKey;

        Assembly plugin = Assembly.Load("BcLineBreak");
        foreach (Type type in plugin.GetTypes().Where(t => typeof(IExtensionApplication).IsAssignableFrom(t)))
            ((IExtensionApplication)Activator.CreateInstance(type)).Initialize();
        var commands = plugin.GetTypes().SelectMany(t => t.GetMethods()).Where(m => m.GetCustomAttribute<CommandMethodAttribute>() != null)
            .ToDictionary(m => m.GetCustomAttribute<CommandMethodAttribute>().GlobalName, StringComparer.OrdinalIgnoreCase);

        Console.Write("Command: ");
        for (string name; (name = Console.ReadLine()) != null; Console.Write("\nCommand: "))
        {
            MethodInfo command;
            if (name.Trim() == "")
                continue;
            if (!commands.TryGetValue(name.Trim(), out command))
            {
                Console.WriteLine("Unknown command: " + name);
                continue;
            }
            command.Invoke(command.IsStatic ? null : Activator.CreateInstance(command.DeclaringType), null);
            Console.WriteLine();
            using (Transaction tr = db.TransactionManager.StartTransaction())
                foreach (ObjectId id in (BlockTableRecord)tr.GetObject(db.CurrentSpaceId, OpenMode.ForRead))
                    Console.WriteLine(Format((Curve)tr.GetObject(id, OpenMode.ForRead)));
        }
    }

    // A polyline from "x,y x,y ...".
    public static Polyline ParsePolyline(string line)
    {
        Polyline polyline = new Polyline();
        foreach (string[] xy in line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries).Select(p => p.Split(',')))
            polyline.AddVertexAt(polyline.NumberOfVertices, new Point2d(double.Parse(xy[0], Invariant), double.Parse(xy[1], Invariant)), 0, 0, 0);
        return polyline;
    }

    // The curve's points at whole parameters, as "x,y x,y ...".
    public static string Format(Curve curve)
    {
        return string.Join(" ", Enumerable.Range(0, (int)curve.EndParam + 1).Select(i => curve.GetPointAtParameter(i))
            .Select(p => p.X.ToString("0.###", Invariant) + "," + p.Y.ToString("0.###", Invariant)));
    }
}
