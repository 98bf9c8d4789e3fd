/*
 * Exposes a COM object that forwards each Midas IAppServer call and each bridge call to a
 * session-based WCF channel held in com, turning COM variants such as DBNull into the object[]
 * arrays the contract expects. Set_Appserver must run before any other call because it builds the
 * channel. ProgramLogin saves its input so that InicializaServer can later rebuild the channel
 * from the saved server and port and log in again. Some methods catch CommunicationException,
 * reconnect through InicializaServer and repeat the call once, while the rest wrap every failure
 * in a COMException. Dispose aborts a faulted channel and closes any other.
 */
namespace RemoteAppBridge
{
    using System;
    using System.ServiceModel;
    using System.Runtime.InteropServices;
    using Midas;
    using KactusDiscovery;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    [Guid("74BFC3A5-6EE6-47F2-91FD-0E3769119FDC")]
    [ProgId("KNmRemmdBD.KNmRemmd")]
    public class KNmRemmd : RemoteAppBridge.IAppServerBridge, Midas.IAppServer, IDisposable
    {
        /// <summary>
        /// The WCF channel every call goes through. It is null until Set_Appserver runs, and it is
        /// also cast to IClientChannel to abort or close it.
        /// </summary>
        RemoteAppBridge.ServiceReference.IAppServerService com;
        /// <summary>
        /// Input of the last ProgramLogin call, assigned before the remote call runs, so
        /// InicializaServer replays even a login whose call failed.
        /// </summary>
        private object g_data_in;
        /// <summary>
        /// Output of a replayed login; no code here reads it.
        /// </summary>
        private object g_data_out;
        /// <summary>
        /// Error text of a replayed login, used as the COMException message when that login returns
        /// 1.
        /// </summary>
        private string g_Txterror;
        /// <summary>
        /// Endpoint saved by Set_Appserver so InicializaServer can rebuild the channel with the
        /// same server and port.
        /// </summary>
        private string g_server;
        private string g_port;

        /// <summary>
        /// Session-expired text appended to the exception type name when a timeout, or in some
        /// methods a dropped connection, is reported to COM.
        /// </summary>
        string Message = "El tiempo de inactividad ha sido superado, por favor ingrese nuevamente";

        public KNmRemmd()
        {
        }

        /// <summary>
        /// Rebuilds the channel and logs in again with the saved g_data_in. Only a return of 1
        /// throws. ProgramLogin returns 0 when it cannot reach the server, so an unreachable server
        /// passes here, and the caller's retry then fails on the new channel.
        /// </summary>
        private void InicializaServer()
        {
            // Set_Appserver aborts the broken channel before it stores a new one in com.
            Set_Appserver(g_server, g_port);
            if (this.ProgramLogin(g_data_in, out g_data_out, out g_Txterror) == 1)
                throw new COMException(g_Txterror);
        }

        /// <summary>
        /// Stores the server and port so InicializaServer can rebuild the channel later. Calling this
        /// again aborts the previous channel before replacing com.
        /// </summary>
        public void Set_Appserver(string server, string port) 
        {
            g_server = server;
            g_port = port;
            // Abort drops the old channel at once without a close handshake, which also works when
            // that channel is already faulted.
            if (com != null)
                ((IClientChannel)com).Abort();
            
            // Only the wrapper's Channel is kept; the wrapper object itself is not stored.
            ServiceWrapper<RemoteAppBridge.ServiceReference.IAppServerService> serviceWrapper = new ServiceWrapper<RemoteAppBridge.ServiceReference.IAppServerService>(server, port);
            com = serviceWrapper.Channel;
        }

        #region INTERFACE DE MIDAS CONECTA ON PREMISE
        /// <summary>
        /// On a dropped connection, reconnects and repeats the update once. A second failure is not
        /// caught by the handlers of this try, so it reaches COM as a raw exception. The same
        /// applies to every other retry in this class. A timeout may come after the server applied
        /// the update, so it is reported with the session-expired Message and not repeated.
        /// </summary>
        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            try
            {
                object ws_data_out;
                ws_data_out = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                // A null reply becomes DBNull.Value, so the COM caller receives a Null variant
                // instead of an empty one.
                if (ws_data_out == null)
                    return DBNull.Value;
                else
                    return ws_data_out;
            }
            catch (FaultException ex)
            {
                // FaultException derives from CommunicationException, so this handler must stay
                // above the CommunicationException one, or server-side faults would trigger a
                // reconnect and a repeated call.
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                object ws_data_out;
                // ErrorCount and OwnerData are taken from this second call only.
                ws_data_out = this.com.AS_ApplyUpdates(ProviderName, Delta, MaxErrors, out ErrorCount, ref OwnerData);

                if (ws_data_out == null)
                    return DBNull.Value;
                else
                    return ws_data_out;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex) 
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Normalises the COM arguments before the call. A null CommandText becomes "". DBNull
        /// Params becomes "" and is then wrapped, so the server receives {""}. An object[] Params,
        /// such as a two-element array, is passed as it is. Any other value, such as the string
        /// "abc", becomes {"abc"}. Unlike the other Midas methods here, a timeout is also
        /// reconnected and retried once.
        /// </summary>
        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object Params, ref object OwnerData)
        {
            if (CommandText == null) CommandText = "";
            if (Params is DBNull) Params = "";

            object[] pParams;
            if (Params is object[] && !(Params is DBNull))
                pParams = (object[])Params;
            else
            {
                pParams = new object[1];
                pParams[0] = Params;
            }

            try
            {
                object ws_data_out;
                // pParams is passed by ref, but the array the server returns is never copied back
                // into Params.
                ws_data_out = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);

                // The caller's Params always comes back as "" after a successful call.
                Params = "";

                return ws_data_out;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and repeats the read once with the same normalised pParams.
                InicializaServer();
                object ws_data_out;
                ws_data_out = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);

                Params = "";

                return ws_data_out;
            }
            catch (TimeoutException)
            {
                // A read can be repeated safely, so a timeout is handled like a dropped
                // connection.
                InicializaServer();
                object ws_data_out;
                ws_data_out = this.com.AS_GetRecords(ProviderName, Count, out RecsOut, Options, CommandText, ref pParams, ref OwnerData);

                Params = "";

                return ws_data_out;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Data must be an object[] or DBNull. The cast runs before the try, so a failed cast is
        /// not wrapped by the handlers below.
        /// </summary>
        public object AS_DataRequest(string ProviderName, object Data)
        {
            object[] pData;
            if (!(Data is DBNull))
                pData = (object[])Data;
            else
            {
                // DBNull becomes the one-element array {""}, matching the shape AS_GetRecords
                // sends for empty parameters.
                pData = new object[1];
                pData[0] = "";
            }

            try
            {
                return this.com.AS_DataRequest(ProviderName, pData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                // A second failure here escapes this handler unwrapped.
                return this.com.AS_DataRequest(ProviderName, pData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Has the same retry and wrapping pattern as AS_GetParams and AS_RowRequest: it reconnects
        /// once on a dropped connection, and wraps a timeout with Message.
        /// </summary>
        public object AS_GetProviderNames()
        {
            try
            {
                return this.com.AS_GetProviderNames();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetProviderNames();
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            try
            {
                // OwnerData is passed by ref, so the server can replace the caller's value.
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_GetParams(ProviderName, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }

        }

        /// <summary>
        /// Row is forwarded as it is; unlike Data in AS_DataRequest, it is not converted to an
        /// array.
        /// </summary>
        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            try
            {
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                InicializaServer();
                return this.com.AS_RowRequest(ProviderName, Row, RequestType, ref OwnerData);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        /// <summary>
        /// Unlike the other Midas methods, a dropped connection here is not retried. Its message is
        /// wrapped in a COMException as it stands.
        /// </summary>
        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            try
            {
                this.com.AS_Execute(ProviderName, CommandText, ref Params, ref OwnerData);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }

        #endregion

        #region FUNCIONES PROPIAS DEL PAYROLL SERVICIOS
        /// <summary>
        /// The remote result passes through unchanged, and InicializaServer treats 1 as a failed
        /// login. Connection problems do not throw: they return 0 with the error text in
        /// p_txtError.
        /// </summary>
        public int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError)
        {
            try
            {
                // Saved before the call so that InicializaServer can replay the same login after a
                // reconnect.
                g_data_in = p_data_in;

                object[] ws_data_out;
                // p_data_in is cast to object[], so a non-array value falls to the final handler
                // as an InvalidCastException.
                int ret = this.com.ProgramLogin((object[])p_data_in, out ws_data_out, out p_txtError);
            
                p_data_out = ws_data_out;

                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                // p_data_out becomes a boxed 0, not an array, so callers must check p_txtError
                // before they index it.
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (TimeoutException ex)
            {
                p_data_out = 0;
                p_txtError = ex.Message;
                return 0;
            }
            catch (Exception ex)
            {
                throw new COMException(ex.Message);
            }
        }

        /// <summary>
        /// A DBNull input becomes {""}; any other value must be an object[], and that cast runs
        /// outside the try. A dropped connection is not retried; it is reported with the
        /// session-expired Message.
        /// </summary>
        public int Generic(object pDataIN, out object pDataOUT)
        {
            object[] pData;
            if (pDataIN is DBNull) 
            {
                pData = new object[1];
                pData[0] = "";
            }
            else
                pData = (object[])pDataIN;

            try
            {
                object[] ws_data_out;
                int ret = this.com.Generic(pData, out ws_data_out);

                pDataOUT = ws_data_out;
                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + ex.Message);
            }
        }


        /// <summary>
        /// Returns the server's clock. Every failure is wrapped, with two spaces between the type
        /// name and the text, and nothing is retried.
        /// </summary>
        public DateTime BuscarFechaServidor()
        {
            try
            {
                return this.com.BuscarFechaServidor();
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Forwards the program code as it stands. Failures are wrapped as in BuscarFechaServidor
        /// and never retried.
        /// </summary>
        public void ActualizarSalidas(string pStCodProg)
        {
            try
            {
                this.com.ActualizarSalidas(pStCodProg);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// pArrPrograma is cast to object[] inside the try, so a wrong type is reported through the
        /// final handler. pDataOUT receives the server's array as it stands.
        /// </summary>
        public void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT)
        {
            try
            {
                object[] ws_pDataOUT;
                this.com.BuscarPathProgramaArreglo((object[])pArrPrograma, pStParams, pStTipUsua, pStCodUsua, out ws_pDataOUT);
                
                pDataOUT = ws_pDataOUT;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// The server's integer result is returned unchanged. A non-array pDataIN ends in the final
        /// handler as an InvalidCastException.
        /// </summary>
        public int GenerarRMT(object pDataIN)
        {
            try
            {
                return this.com.GenerarRMT((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Has no retry; a lost connection is reported with Message and the call is not repeated.
        /// </summary>
        public void AsignaEmpresa(object pDataIN)
        {
            try
            {
                this.com.AsignaEmpresa((object[])pDataIN);
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }

        /// <summary>
        /// Reconnects and retries once on a dropped connection. A timeout may come after the
        /// statement ran, so it is reported with the session-expired Message and not retried.
        /// </summary>
        public int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError)
        {
            try
            {
                object[] ws_pDataOUT;

                int ret = this.com.EjecutarSQL((object[])pDataIN, out ws_pDataOUT, out pStError);
                pDataOUT = ws_pDataOUT;

                return ret;
            }
            catch (FaultException ex)
            {
                throw new COMException(ex.Message);
            }
            catch (CommunicationException)
            {
                // Reconnects and logs in again; the statement is then sent once more with the same
                // pDataIN.
                InicializaServer();
                object[] ws_pDataOUT;

                int ret = this.com.EjecutarSQL((object[])pDataIN, out ws_pDataOUT, out pStError);
                pDataOUT = ws_pDataOUT;

                return ret;
            }
            catch (TimeoutException ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + Message);
            }
            catch (Exception ex)
            {
                throw new COMException(ex.GetType().FullName + "  " + ex.Message);
            }
        }
        #endregion

        private void OnChannelFaulted(object sender, EventArgs e)
        {
        }

        #region IDisposable Members
        /// <summary>
        /// Close is not valid on a faulted channel, so a faulted channel is aborted instead. com is
        /// left set after the channel is aborted or closed.
        /// </summary>
        public void Dispose()
        {
            if (this.com != null)
            {
                if (((IClientChannel)this.com).State == CommunicationState.Faulted)
                {
                    ((IClientChannel)this.com).Abort();
                }
                else
                {
                    ((IClientChannel)this.com).Close();
                }
            }
        }
        #endregion
    }
}
