// A COM caller's part in short: Example.exe <host:port> <user> <provider> <row>...
using System;
using System.Runtime.InteropServices;
using KNmShodoBD;

class Example
{
    /// <summary>
    /// Takes the host and port, the user, the provider and then any rows; with fewer than three
    /// arguments the args indexing throws IndexOutOfRangeException, which the catch below does not
    /// handle.
    /// </summary>
    static int Main(string[] args)
    {
        var shodo = new KNmShodo();
        try
        {
            // Set_Appserver has to come before every other call; the tests expect a COMException
            // naming NullReferenceException without it.
            shodo.Set_Appserver(args[0], "KNmShodo");
            object login;
            string error;
            // A nonzero result means the login was refused and error holds the reason, e.g. 1 and
            // "Usuario requerido" from AppServer for an empty user.
            if (shodo.ProgramLogin(new object[] { args[1] }, out login, out error) != 0)
            {
                Console.WriteLine(error);
                return 1;
            }
            object ownerData = null;
            int errorCount, recsOut;
            // The rows are joined with "\n", so the arguments a b become "a\nb", which AppServer
            // splits back into two rows.
            shodo.AS_ApplyUpdates(args[2], string.Join("\n", args, 3, args.Length - 3), 0, out errorCount, ref ownerData);
            object parameters = DBNull.Value;
            // A count of -1 asks for every matching row.
            object records = shodo.AS_GetRecords(args[2], -1, out recsOut, 0, null, ref parameters, ref ownerData);
            Console.WriteLine("{0} rows:\n{1}", recsOut, records);
            Console.WriteLine("Server date: {0}", shodo.BuscarFechaServidor());
            shodo.Dispose();
            return 0;
        }
        catch (COMException ex)
        {
            // A service fault reaches here with its reason as the message.
            Console.WriteLine(ex.Message);
            return 1;
        }
    }
}
