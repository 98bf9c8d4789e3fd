namespace RemoteAppBridge.ServiceReference
{
    using System.ServiceModel;

    /// <summary>Interfaz para los servicios WCF de cuando se mantiene en el servidor sessionstate.</summary>
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [ServiceContract(Namespace = "http://kactus", ConfigurationName = "ServiceReference.IKNmRemmdWCF", SessionMode = SessionMode.Required)]
    public interface IAppServerService
    {
        /// <summary>
        /// Metodo del TServerSocket del servidor. Recibe los cambios efectuados en los datos
        /// del programa
        /// </summary>
        /// <param name="ProviderName">código del programa</param>
        /// <param name="Delta">parámetro Midas con los datos de la entrada</param>
        /// <param name="MaxErrors">Máximo número de errores en el envío a base de datos</param>
        /// <param name="ErrorCount">número de errores detectados</param>
        /// <param name="OwnerData">Datos que retornará servidor hacia cliente</param>
        /// <returns>Arreglo de objetos con datos de salida</returns>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_ApplyUpdatesResponse")]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);

        /// <summary>
        /// Metodo del TServerSocket del servidor. Retorna los datos del Datasnap para ser
        /// mostrados
        /// </summary>
        /// <param name="ProviderName">parámetro Midas con el código del programa</param>
        /// <param name="Count">número de datos a leer</param>
        /// <param name="RecsOut">número de datos leídos</param>
        /// <param name="Options">opciones de la lectura del DataSnap</param>
        /// <param name="CommandText">CommandText para query</param>
        /// <param name="Params">Parámetros adicionales del Datasnap</param>
        /// <param name="OwnerData">Datos que retornará servidor hacia cliente</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_GetRecordsResponse")]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);

        /// <summary>Ejecuta DataRequest en el servidor.</summary>
        /// <param name="ProviderName">Nombre del DataSnap.</param>
        /// <param name="Data">Array con los parámetros adicionales a utilizar.</param>
        /// <returns>Array con la informacion del servidor.</returns>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_DataRequestResponse")]
        object AS_DataRequest(string ProviderName, object[] Data);

        /// <summary>Ejecuta GetProviderNames en el servidor.</summary>
        /// <returns>Array con la infomacion del servidor.</returns>
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();

        /// <summary>Ejecuta GetParams en el servidor.</summary>
        /// <param name="ProviderName">Nombre del DataSnap.</param>
        /// <param name="OwnerData">Datos de salida devueltos por el servidor.</param>
        /// <returns>Array con la información del servidor.</returns>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_GetParamsResponse")]
        object AS_GetParams(string ProviderName, ref object OwnerData);

        /// <summary>Ejecuta RowRequest en el servidor.</summary>
        /// <param name="ProviderName">Nombre del DataSnap.</param>
        /// <param name="Row">Fila del Dataset.</param>
        /// <param name="RequestType">Tipo de la solicitud.</param>
        /// <param name="OwnerData">Datos de salida devueltos por el servidor.</param>
        /// <returns>Array con la informacion del servidor.</returns>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_RowRequestResponse")]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);

        /// <summary>Ejecuta Execute en el servidor.</summary>
        /// <param name="ProviderName">Nombre del DataSnap.</param>
        /// <param name="CommandText">Comandos Sql a ejecutar.</param>
        /// <param name="Params">Parámetros de la consulta.</param>
        /// <param name="OwnerData">Datos de salida devueltos por el servidor.</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AS_Execute", ReplyAction = "http://kactus/IKNmRemmdWCF/AS_ExecuteResponse")]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);

        /// <summary>
        /// Metodo del TServerSocket del servidor
        /// Recibe el código y clave del usuario que está ingresando al programa
        /// </summary>
        /// <param name="pDataIN">Arreglo de objetos con datos de entrada</param>
        /// <param name="pDataOUT">Arreglo de objetos con datos de salida</param>
        /// <param name="pStError">Mensaje de error</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmRemmdWCF/ProgramLoginResponse")]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        /// <summary>
        /// Metodo del TServerSocket del servidor
        /// función universal, por ejemplo para buscar el path del ejecutable
        /// </summary>
        /// <param name="pDataIN">Arreglo de objetos con datos de entrada</param>
        /// <param name="pDataOUT">Arreglo de objetos con datos de salida</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/Generic", ReplyAction = "http://kactus/IKNmRemmdWCF/GenericResponse")]
        int Generic(object[] pDataIN, out object[] pDataOUT);

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// Busca la fecha/hora del servidor
        /// </summary>
        /// <returns>La fecha y la hora actual del servidor</returns>
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmRemmdWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// es para actualizar la tabla de PATHSSALIDAS
        /// </summary>
        /// <param name="pStCodProg">el código del programa</param>
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmRemmdWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// </summary>
        /// <param name="pArrPrograma">Arreglo del path de los programas</param>
        /// <param name="pStParams">parámetros adicionales</param>
        /// <param name="pStTipUsua">tipo de usuario</param>
        /// <param name="pStCodUsua">código de usuario</param>
        /// <param name="pDataOUT">Arreglo de objetos con datos de salida</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmRemmdWCF/BuscarPathProgramaArregloResponse")]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// </summary>
        /// <param name="pDataIN">Arreglo los datos de entrada</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmRemmdWCF/GenerarRMTResponse")]
        int GenerarRMT(object[] pDataIN);

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// </summary>
        /// <param name="pDataIN">Arreglo los datos de entrada</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmRemmdWCF/AsignaEmpresaResponse")]
        void AsignaEmpresa(object[] pDataIN);

        /// <summary>
        /// Metodo perteneciente al TServerSocket del servidor
        /// Envía texto sql para ser ejecutado
        /// </summary>
        /// <param name="pDataIN">Arreglo los datos de entrada</param>
        /// <param name="pDataOUT">Arreglo de objetos con datos de salida</param>
        /// <param name="pStError">Mensaje de error de ejecución del comando</param>
        [ServiceKnownType(typeof(object[]))]
        [OperationContract(Action = "http://kactus/IKNmRemmdWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmRemmdWCF/EjecutarSQLResponse")]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
