/*
 * Declares the COM-visible contract, under a fixed interface GUID, through which COM clients set
 * the server endpoint, log in and call the payroll operations, passing arrays as plain object
 * variants that the implementation casts to object[].
 */
namespace RemoteAppBridge
{
    using System.Runtime.InteropServices;

    [Guid("D5D84970-57C7-4A96-B758-002E019666FF")]
    [ComVisible(true)]
    public interface IAppServerBridge
    {
        void Set_Appserver(string server, string port);
        int ProgramLogin(object p_data_in, out object p_data_out, out string p_txtError);
        int Generic(object pDataIN, out object pDataOUT);
        System.DateTime BuscarFechaServidor();
        void ActualizarSalidas(string pStCodProg);
        void BuscarPathProgramaArreglo(object pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object pDataOUT);
        int GenerarRMT(object pDataIN);
        void AsignaEmpresa(object pDataIN);
        int EjecutarSQL(object pDataIN, out object pDataOUT, out string pStError);
    }
}
