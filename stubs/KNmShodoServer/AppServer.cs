// Stand-in for the application server behind IKNmShodoWCF, which is not part of this project: a
// plain host of the contract that lets KNmShodo's calls run. Each provider named on its command
// line holds a list of text rows, empty at start; every answer comes from a call's arguments and
// those rows.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using KNmShodoBD.ServiceReference;

namespace KNmShodoServer
{
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.Single, IncludeExceptionDetailInFaults = true)]
    public class AppServer : IKNmShodoWCF
    {
        private readonly Dictionary<string, List<string>> providers;

        private AppServer(string[] providerNames)
        {
            providers = providerNames.ToDictionary(name => name, name => new List<string>());
        }

        /// <summary>
        /// Opens the host at net.tcp://localhost:{port}/KNmShodo, over the binding ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Open(int port, params string[] providerNames)
        {
            var host = new ServiceHost(new AppServer(providerNames));
            host.AddServiceEndpoint(typeof(IKNmShodoWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/KNmShodo");
            host.Open();
            return host;
        }

        static void Main(string[] args)
        {
            ServiceHost host = Open(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Listening at net.tcp://localhost:{0}/KNmShodo; Enter stops it", args[0]);
            Console.ReadLine();
            host.Close();
        }

        private static void Print(string operation, params object[] args)
        {
            Console.WriteLine((operation + "(" + string.Join(", ", args.Select(Text)) + ")").Replace("\n", "\\n"));
        }

        private static string Text(object value)
        {
            var items = value as object[];
            return items == null ? Convert.ToString(value) : "{" + string.Join(", ", items.Select(Text)) + "}";
        }

        private List<string> Rows(string providerName)
        {
            List<string> rows;
            if (!providers.TryGetValue(providerName, out rows))
                throw new FaultException("Proveedor no encontrado: " + providerName);
            return rows;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Print("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            Rows(ProviderName).AddRange(Text(Delta).Split('\n'));
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Print("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            string[] filters = Params.Select(Text).Concat(new[] { CommandText }).ToArray();
            IEnumerable<string> found = Rows(ProviderName).Where(row => filters.All(row.Contains));
            if (Count != -1)
                found = found.Take(Count);
            string[] records = found.ToArray();
            RecsOut = records.Length;
            return string.Join("\n", records);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Print("AS_DataRequest", ProviderName, Data);
            Rows(ProviderName);
            return string.Join(",", Data.Select(Text));
        }

        public object AS_GetProviderNames()
        {
            Print("AS_GetProviderNames");
            return string.Join(",", providers.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Print("AS_GetParams", ProviderName, OwnerData);
            return Rows(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Print("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            return string.Join("\n", Rows(ProviderName).Where(row => row.Contains(Text(Row))));
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Print("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            Params = Rows(ProviderName).RemoveAll(row => row == CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("ProgramLogin", pDataIN);
            string user = pDataIN == null || pDataIN.Length == 0 ? "" : Text(pDataIN[0]);
            if (user == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario requerido";
                return 1;
            }
            pDataOUT = new object[] { user, DateTime.Now };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Print("Generic", pDataIN);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Print("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Print("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Print("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(program => (object)(pStTipUsua + "/" + pStCodUsua + "/" + Text(program) + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Print("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Print("AsignaEmpresa", pDataIN);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Print("EjecutarSQL", pDataIN);
            pDataOUT = pDataIN;
            pStError = "";
            return 0;
        }
    }
}
