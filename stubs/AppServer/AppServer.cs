// Stand-in for the application server that KIgVaria calls over WCF. The real one serves data from
// a database; this one keeps the rows it is sent in memory and answers from what each call brings.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;
using System.Threading;
using KIgVariaBD.ServiceReference;

namespace AppServer
{
    /// <summary>
    /// One instance per session: the session's user and company live here, the rows and the
    /// program exits are shared by all sessions.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class KIgVariaService : IKIgVariaWCF
    {
        public static readonly Dictionary<string, List<object>> Rows = new Dictionary<string, List<object>>();
        public static readonly List<string> Salidas = new List<string>();
        private string usuario, empresa;

        public static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8523;
            ServiceHost host = Open(port);
            Console.WriteLine("Servidor de aplicaciones en net.tcp://localhost:{0}/IKIgVariaWCF; Enter para terminar", port);
            if (Console.ReadLine() == null)
            {
                Thread.Sleep(Timeout.Infinite);
            }
            host.Close();
        }

        /// <summary>
        /// Hosts the service on net.tcp://localhost:{port}/IKIgVariaWCF.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(KIgVariaService));
            host.AddServiceEndpoint(typeof(IKIgVariaWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + port + "/IKIgVariaWCF");
            host.Open();
            return host;
        }

        private void Llamada(string nombre)
        {
            Console.WriteLine("{0} usuario={1}", nombre, usuario);
            if (usuario == null)
            {
                throw new FaultException("Debe ingresar primero con ProgramLogin");
            }
        }

        private static List<object> Filas(string proveedor)
        {
            List<object> filas;
            if (!Rows.TryGetValue(proveedor, out filas))
            {
                Rows[proveedor] = filas = new List<object>();
            }
            return filas;
        }

        private static string Unir(string primero, IEnumerable<object> resto)
        {
            return string.Join("|", new object[] { primero }.Concat(resto));
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Llamada("AS_ApplyUpdates");
            Filas(ProviderName).Add(Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Llamada("AS_GetRecords");
            List<object> filas = Filas(ProviderName);
            List<object> salida = Count > 0 ? filas.Take(Count).ToList() : filas;
            RecsOut = salida.Count;
            OwnerData = Unir(CommandText, Params);
            return string.Join("\n", salida);
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Llamada("AS_DataRequest");
            return string.Join("|", Data);
        }

        public object AS_GetProviderNames()
        {
            Llamada("AS_GetProviderNames");
            return string.Join("|", Rows.Where(p => p.Value.Count > 0).Select(p => p.Key));
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Llamada("AS_GetParams");
            return Filas(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Llamada("AS_RowRequest");
            return Filas(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Llamada("AS_Execute");
            if (string.IsNullOrEmpty(CommandText))
            {
                throw new FaultException("El comando esta vacio");
            }
            OwnerData = Unir(CommandText, new[] { Params });
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Console.WriteLine("ProgramLogin");
            pDataOUT = new object[0];
            string usuarioIN = pDataIN != null && pDataIN.Length > 0 ? Convert.ToString(pDataIN[0]) : "";
            if (usuarioIN == "")
            {
                pStError = "Se necesita un usuario para ingresar";
                return 1;
            }
            usuario = usuarioIN;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Llamada("Generic");
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Llamada("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Llamada("ActualizarSalidas");
            Salidas.Add(pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Llamada("BuscarPathProgramaArreglo");
            pDataOUT = pArrPrograma.Select(p => (object)(p + ".exe " + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Llamada("GenerarRMT");
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Llamada("AsignaEmpresa");
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Llamada("EjecutarSQL");
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[0];
            if (sql == "")
            {
                pStError = "El texto SQL esta vacio";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, sql };
            pStError = "";
            return 0;
        }
    }
}
