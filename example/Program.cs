// Does the desktop client's part, which COM does on Windows: creates KGnCorde and calls it.
// Arguments: host port user password [SQL ...]
using System;
using System.Linq;
using KGnCordeBD;

using (var corde = new KGnCorde())
{
    corde.Set_Appserver(args[0], args[1]);
    // A nonzero result means the login was refused, with the reason in error; the calls that
    // follow need the logged-in session.
    if (corde.ProgramLogin(new object[] { args[2], args[3] }, out _, out string error) != 0)
    {
        Console.WriteLine("login refused: " + error);
        return;
    }
    foreach (var sql in args.Skip(4))
    {
        corde.EjecutarSQL(new object[] { sql }, out object rows, out error);
        Console.WriteLine(sql + " -> " + (error != "" ? error : Show(rows)));
    }
    Console.WriteLine("server date: " + corde.BuscarFechaServidor());
    foreach (string provider in (object[])corde.AS_GetProviderNames())
    {
        object parameters = DBNull.Value, ownerData = null;
        // Count -1 asks for every record, and an empty command text asks for the provider's whole
        // table.
        var records = corde.AS_GetRecords(provider, -1, out int count, 0, "", ref parameters, ref ownerData);
        Console.WriteLine(provider + ": " + count + " records " + Show(records));
    }
}

// Recurses into nested object[] values, so rows such as { { 1, "a" } } print as [[1, a]].
static string Show(object value) =>
    value is object[] items ? "[" + string.Join(", ", items.Select(Show)) + "]" : Convert.ToString(value);
