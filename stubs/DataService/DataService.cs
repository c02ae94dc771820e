// Plain stand-in of the application server's WCF data service (IDataService), which is not available
// here: it keeps provider records in memory, runs no SQL and answers from what each call receives.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using DataBridge.ServiceReference;

namespace DataBridge.Stubs
{
    // Mono sends a plain FaultException as an internal error unless exception details are included.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class DataService : IDataService
    {
        static readonly Dictionary<string, List<string>> providers = new Dictionary<string, List<string>>();
        static readonly Dictionary<int, int> processes = new Dictionary<int, int>();

        string user;
        string company;

        public static void Main(string[] args)
        {
            Start(int.Parse(args[0]));
            Console.WriteLine("DataService listening on net.tcp://127.0.0.1:" + args[0] + "/");
            Thread.Sleep(Timeout.Infinite);
        }

        public static ServiceHost Start(int port)
        {
            ServiceHost host = new ServiceHost(typeof(DataService));
            host.AddServiceEndpoint(typeof(IDataService), new NetTcpBinding(SecurityMode.None), "net.tcp://127.0.0.1:" + port + "/");
            host.Open();
            return host;
        }

        static string Show(object value)
        {
            object[] values = value as object[];
            return values == null ? Convert.ToString(value) : "{" + string.Join(", ", values.Select(Show)) + "}";
        }

        /// <summary>Prints the call and refuses it when the session has not logged in.</summary>
        void Serve(string operation, params object[] values)
        {
            Console.WriteLine(operation + " [" + user + "] " + Show(values));
            if (user == null)
            {
                throw new FaultException(operation + ": the session has not logged in");
            }
        }

        static List<string> Records(string ProviderName)
        {
            List<string> records;
            if (!providers.TryGetValue(ProviderName, out records))
            {
                throw new FaultException("Unknown provider " + ProviderName);
            }
            return records;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin " + Show(pDataIN));
            string name = pDataIN == null || pDataIN.Length == 0 ? null : Convert.ToString(pDataIN[0]);
            if (string.IsNullOrEmpty(name))
            {
                pDataOUT = new object[0];
                pStError = "No user given";
                return 1;
            }
            user = name;
            pDataOUT = new object[] { user };
            pStError = "";
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Serve("AS_ApplyUpdates", ProviderName, Delta, MaxErrors);
            lock (providers)
            {
                if (!providers.ContainsKey(ProviderName))
                {
                    providers[ProviderName] = new List<string>();
                }
                providers[ProviderName].AddRange(Convert.ToString(Delta).Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries));
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Serve("AS_GetRecords", ProviderName, Count, Options, CommandText, Params);
            string[] filters = (Params ?? new object[0]).Select(Convert.ToString).Where(p => p != "").ToArray();
            lock (providers)
            {
                IEnumerable<string> found = Records(ProviderName).Where(r => filters.All(r.Contains));
                string[] records = (Count == -1 ? found : found.Take(Count)).ToArray();
                RecsOut = records.Length;
                return string.Join("\n", records);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Serve("AS_DataRequest", ProviderName, Data);
            return string.Join(",", new object[] { ProviderName }.Concat(Data));
        }

        public object AS_GetProviderNames()
        {
            Serve("AS_GetProviderNames");
            lock (providers)
            {
                return string.Join(",", providers.Keys);
            }
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Serve("AS_GetParams", ProviderName);
            lock (providers)
            {
                return Records(ProviderName).Count;
            }
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Serve("AS_RowRequest", ProviderName, Row, RequestType);
            lock (providers)
            {
                return Records(ProviderName)[Convert.ToInt32(Row)];
            }
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Serve("AS_Execute", ProviderName, CommandText, Params);
            lock (providers)
            {
                Params = Records(ProviderName).RemoveAll(r => r.Contains(CommandText));
            }
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Serve("Generic", pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Serve("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Serve("ActualizarSalidas", pStCodProg);
            if (string.IsNullOrEmpty(pStCodProg))
            {
                throw new FaultException("ActualizarSalidas: no program code");
            }
            Console.WriteLine("Exit recorded for " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Serve("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(p => (object)(company + "/" + pStTipUsua + "/" + pStCodUsua + "/" + p)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Serve("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Serve("AsignaEmpresa", pDataIN);
            company = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Serve("EjecutarSQL", pDataIN);
            string text = Convert.ToString(pDataIN[0]);
            if (text == "")
            {
                pDataOUT = new object[0];
                pStError = "No SQL text given";
                return 1;
            }
            pDataOUT = new object[] { text };
            pStError = "";
            return 0;
        }

        public int procesar(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Serve("procesar", pDataIn);
            lock (processes)
            {
                int id = processes.Count + 1;
                processes[id] = 0;
                pDataOut = new object[] { id };
            }
            pStError = "";
            return 0;
        }

        public int progreso(object[] pDataIn, out object[] pDataOut, out string pStError)
        {
            Serve("progreso", pDataIn);
            int id = Convert.ToInt32(pDataIn[0]);
            lock (processes)
            {
                if (!processes.ContainsKey(id))
                {
                    pDataOut = new object[0];
                    pStError = "Unknown process " + id;
                    return 1;
                }
                processes[id] = Math.Min(100, processes[id] + 50);
                pDataOut = new object[] { processes[id] };
            }
            pStError = "";
            return 0;
        }
    }
}
