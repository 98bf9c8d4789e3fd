namespace RemoteAppBridge.Tests
{
    using System;
    using System.Net;
    using System.Net.Sockets;
    using System.Runtime.InteropServices;
    using System.ServiceModel;
    using AppServer;
    using Midas;
    using Xunit;

    /// <summary>
    /// Each test hosts the stand-in server of stubs/AppServer on a free loopback port and joins
    /// KNmRemmd to it with Set_Appserver, as the client does.
    /// </summary>
    public class KNmRemmdTests : IDisposable
    {
        const string Rechazo = "Usuario y clave son obligatorios";
        readonly string puerto;
        ServiceHost host;
        readonly KNmRemmd knmremmd = new KNmRemmd();
        readonly IAppServer appServer;
        object salida, ownerData, parametros = "";
        string error;
        int cuenta;

        public KNmRemmdTests()
        {
            // Port 0 makes the OS pick a free loopback port. The listener is stopped at once so
            // that the service host can bind that port.
            TcpListener libre = new TcpListener(IPAddress.Loopback, 0);
            libre.Start();
            puerto = ((IPEndPoint)libre.LocalEndpoint).Port.ToString();
            libre.Stop();
            host = AppServerService.Abrir(puerto);
            knmremmd.Set_Appserver("localhost", puerto);
            appServer = knmremmd;
        }

        public void Dispose()
        {
            host.Abort();
        }

        int Ingresar(string clave = "clave")
        {
            return knmremmd.ProgramLogin(new object[] { "ana", clave }, out salida, out error);
        }

        /// <summary>Aborts the service host, which drops the session, and opens it again unless told not to.</summary>
        void TumbarSesion(bool reabrir = true)
        {
            // The reopened host is a new ServiceHost on the same port, so the old per-session
            // instance and its logged-in user are gone, while the static providers remain.
            host.Abort();
            if (reabrir)
                host = AppServerService.Abrir(puerto);
        }

        [Fact]
        public void ConectaIngresaYLeeLaFechaDelServidor()
        {
            Ingresar();
            Assert.InRange(knmremmd.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void ProgramLoginDevuelveCodigoSalidaYErrorDelServidor()
        {
            Assert.Equal(0, Ingresar());
            Assert.Equal(new object[] { "ana" }, salida);
            Assert.Equal("", error);
            Assert.Equal(1, Ingresar(""));
            Assert.Equal(Rechazo, error);
        }

        [Fact]
        public void ApplyUpdatesGuardaYGetRecordsLoDevuelve()
        {
            Ingresar();
            Assert.Equal(DBNull.Value, appServer.AS_ApplyUpdates("GUARDAR", "fila 1", 0, out cuenta, ref ownerData));
            Assert.Equal(1, ownerData);
            Assert.Equal("fila 1", appServer.AS_GetRecords("GUARDAR", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData));
            Assert.Equal(1, cuenta);
        }

        [Fact]
        public void GetRecordsEnviaParamsComoArregloYLoDevuelveVacio()
        {
            Ingresar();
            parametros = 5;
            appServer.AS_GetRecords("PARAMS", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData);
            Assert.Equal("SELECT,5", ownerData);
            Assert.Equal("", parametros);
            parametros = DBNull.Value;
            appServer.AS_GetRecords("PARAMS", -1, out cuenta, 0, null, ref parametros, ref ownerData);
            Assert.Equal(",", ownerData);
        }

        [Fact]
        public void LlamadasDeProveedor()
        {
            Ingresar();
            appServer.AS_Execute("OTROS", "INSERT", ref parametros, ref ownerData);
            // Contains, not Equal, because providers from earlier tests stay in the static
            // dictionary.
            Assert.Contains("OTROS", ((string)appServer.AS_GetProviderNames()).Split(','));
            Assert.Equal(1, appServer.AS_GetParams("OTROS", ref ownerData));
            Assert.Equal("INSERT", appServer.AS_RowRequest("OTROS", 0, 0, ref ownerData));
            Assert.Equal("x,y", appServer.AS_DataRequest("OTROS", new object[] { "x", "y" }));
            Assert.Equal("", appServer.AS_DataRequest("OTROS", DBNull.Value));
        }

        [Fact]
        public void GenericEnviaElArregloYDBNullComoVacio()
        {
            Ingresar();
            Assert.Equal(2, knmremmd.Generic(new object[] { "a", "b" }, out salida));
            Assert.Equal(new object[] { "b", "a" }, salida);
            // DBNull arrives as a one-element array that holds empty text: the count is 1, and
            // reversing it still gives {""}.
            Assert.Equal(1, knmremmd.Generic(DBNull.Value, out salida));
            Assert.Equal(new object[] { "" }, salida);
        }

        [Fact]
        public void ActualizarSalidasAsignaEmpresaYGenerarRMTLleganAlServidor()
        {
            Ingresar();
            knmremmd.ActualizarSalidas("NOM001");
            Assert.Equal(2, knmremmd.GenerarRMT(new object[] { 2026, 12 }));
            knmremmd.AsignaEmpresa(new object[] { "EMPRESA01" });
            knmremmd.EjecutarSQL(new object[] { "SELECT" }, out salida, out error);
            Assert.Equal("EMPRESA01", ((object[])salida)[1]);
        }

        [Fact]
        public void BuscarPathProgramaArreglo()
        {
            Ingresar();
            knmremmd.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "nomina", "A", "ana", out salida);
            Assert.Equal(new object[] { "nomina/NOM001", "nomina/NOM002" }, salida);
        }

        [Fact]
        public void EjecutarSQLDevuelveRespuestaYErrorDelServidor()
        {
            Ingresar();
            Assert.Equal(0, knmremmd.EjecutarSQL(new object[] { "" }, out salida, out error));
            Assert.Equal(new object[] { "", null }, salida);
            Assert.Equal("El texto SQL está vacío", error);
        }

        [Fact]
        public void SesionCaidaReconectaEIngresaDeNuevo()
        {
            Ingresar();
            TumbarSesion();
            Assert.Equal("", appServer.AS_GetRecords("CAIDA", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData));
        }

        /// <summary>
        /// Mono reports the first call after a dropped session as a TimeoutException. The server
        /// may have applied an update or run a statement before a timeout, so neither is sent again.
        /// </summary>
        [Fact]
        public void TiempoAgotadoNoRepiteActualizacionesNiSQL()
        {
            Ingresar();
            TumbarSesion();
            // The expected message is the session-expired text, so the call fails instead of being
            // retried.
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => appServer.AS_ApplyUpdates("TIEMPO", "fila 1", 0, out cuenta, ref ownerData)).Message);
            knmremmd.Set_Appserver("localhost", puerto);
            Ingresar();
            // After joining and logging in again, TIEMPO still has 0 rows, so the delta that met
            // the timeout was not sent a second time.
            Assert.Equal(0, appServer.AS_GetParams("TIEMPO", ref ownerData));
            TumbarSesion();
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => knmremmd.EjecutarSQL(new object[] { "SELECT" }, out salida, out error)).Message);
        }

        [Fact]
        public void DisposeCierraElCanal()
        {
            Ingresar();
            knmremmd.Dispose();
            Assert.Throws<COMException>(() => knmremmd.BuscarFechaServidor());
        }

        [Fact]
        public void FallaDelServidorLlegaComoCOMExceptionConSuTexto()
        {
            Assert.Equal("La sesión no ha ingresado con ProgramLogin", Assert.Throws<COMException>(() => knmremmd.ActualizarSalidas("NOM001")).Message);
        }

        [Fact]
        public void IngresoRechazadoAlReconectarLanzaCOMExceptionConLaRazon()
        {
            Ingresar("");
            TumbarSesion();
            // After a refused login and a drop, the call is expected to fail with the refusal
            // reason rather than the session-expired text.
            Assert.Equal(Rechazo, Assert.Throws<COMException>(() => appServer.AS_GetRecords("CAIDA", -1, out cuenta, 0, "SELECT", ref parametros, ref ownerData)).Message);
        }

        [Fact]
        public void ProgramLoginSinConexionDevuelveCeroConElError()
        {
            Ingresar();
            TumbarSesion(false);
            // With the host left down, ProgramLogin is expected to return 0 with some error text,
            // not the 1 of a refusal.
            Assert.Equal(0, Ingresar());
            Assert.NotEmpty(error);
        }

        [Fact]
        public void GenericSinConexionLanzaElMensajeDeSesionVencida()
        {
            Ingresar();
            TumbarSesion(false);
            Assert.EndsWith("por favor ingrese nuevamente", Assert.Throws<COMException>(() => knmremmd.Generic(DBNull.Value, out salida)).Message);
        }
    }
}
