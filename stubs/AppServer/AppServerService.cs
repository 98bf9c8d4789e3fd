// Stand-in for the application server that KNmRemmd calls, which can't be had here. It keeps
// its providers in memory and computes each answer from the call's input; it is not the server.
namespace AppServer
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.ServiceModel;
    using RemoteAppBridge.ServiceReference;

    /// <summary>
    /// One instance per session. Every call but ProgramLogin needs a logged-in session.
    /// Results typed object are single values: Mono's WCF ignores ServiceKnownType.
    /// </summary>
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class AppServerService : IAppServerService
    {
        /// <summary>Filas de cada proveedor, por nombre, durante toda la vida del servidor.</summary>
        static readonly Dictionary<string, List<object>> proveedores = new Dictionary<string, List<object>>();

        string usuario;
        string empresa;

        /// <summary>Hosts the service at net.tcp://localhost:{port}/IAppServerService and opens it.</summary>
        public static ServiceHost Abrir(string port)
        {
            ServiceHost host = new ServiceHost(typeof(AppServerService));
            host.AddServiceEndpoint(typeof(IAppServerService), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IAppServerService");
            host.Open();
            return host;
        }

        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
        }

        /// <summary>Prints the call and refuses it when the session has not logged in.</summary>
        void Registrar(string operacion, params object[] argumentos)
        {
            Console.WriteLine(operacion + "(" + string.Join(", ", argumentos.Select(Texto)) + ")");
            if (operacion != "ProgramLogin" && usuario == null)
                throw new FaultException("La sesión no ha ingresado con ProgramLogin");
        }

        /// <summary>The provider's rows; callers hold the lock on proveedores.</summary>
        List<object> Filas(string proveedor)
        {
            if (!proveedores.ContainsKey(proveedor))
                proveedores[proveedor] = new List<object>();
            return proveedores[proveedor];
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Registrar("AS_ApplyUpdates", ProviderName, Delta, MaxErrors, OwnerData);
            lock (proveedores)
            {
                List<object> filas = Filas(ProviderName);
                filas.Add(Delta);
                OwnerData = filas.Count;
            }
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Registrar("AS_GetRecords", ProviderName, Count, Options, CommandText, Params, OwnerData);
            lock (proveedores)
            {
                List<object> filas = Filas(ProviderName);
                object[] leidas = filas.Take(Count == -1 ? filas.Count : Count).ToArray();
                RecsOut = leidas.Length;
                OwnerData = (CommandText ?? "null") + "," + string.Join(",", Params);
                return string.Join("\n", leidas);
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Registrar("AS_DataRequest", ProviderName, Data);
            return string.Join(",", Data);
        }

        public object AS_GetProviderNames()
        {
            Registrar("AS_GetProviderNames");
            lock (proveedores)
                return string.Join(",", proveedores.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Registrar("AS_GetParams", ProviderName, OwnerData);
            lock (proveedores)
                return Filas(ProviderName).Count;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Registrar("AS_RowRequest", ProviderName, Row, RequestType, OwnerData);
            lock (proveedores)
                return Filas(ProviderName)[Convert.ToInt32(Row)];
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Registrar("AS_Execute", ProviderName, CommandText, Params, OwnerData);
            lock (proveedores)
                Filas(ProviderName).Add(CommandText);
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("ProgramLogin", pDataIN);
            string nombre = Convert.ToString(pDataIN[0]), clave = pDataIN.Length > 1 ? Convert.ToString(pDataIN[1]) : "";
            if (nombre == "" || clave == "")
            {
                pDataOUT = new object[0];
                pStError = "Usuario y clave son obligatorios";
                return 1;
            }
            usuario = nombre;
            pDataOUT = new object[] { usuario };
            pStError = "";
            return 0;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Registrar("Generic", pDataIN);
            pDataOUT = pDataIN.Reverse().ToArray();
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Registrar("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Registrar("ActualizarSalidas", pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Registrar("BuscarPathProgramaArreglo", pArrPrograma, pStParams, pStTipUsua, pStCodUsua);
            pDataOUT = pArrPrograma.Select(programa => (object)(pStParams + "/" + programa)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Registrar("GenerarRMT", pDataIN);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Registrar("AsignaEmpresa", pDataIN);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            Registrar("EjecutarSQL", pDataIN);
            string sql = Convert.ToString(pDataIN[0]);
            pDataOUT = new object[] { sql, empresa };
            pStError = sql == "" ? "El texto SQL está vacío" : "";
            return sql == "" ? 0 : 1;
        }
    }
}
