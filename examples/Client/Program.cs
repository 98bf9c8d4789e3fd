namespace Client
{
    using System;
    using Midas;
    using RemoteAppBridge;

    /// <summary>
    /// Does the Delphi client's part: creates KNmRemmd, connects, logs in, then makes each
    /// payroll call and each Midas call once through the interfaces that COM hands out.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Prints an object[] as its elements in braces, such as {c, b, a}, and any other value
        /// through Convert.ToString, which gives empty text for null.
        /// </summary>
        static string Texto(object valor)
        {
            object[] arreglo = valor as object[];
            return arreglo == null ? Convert.ToString(valor) : "{" + string.Join(", ", arreglo) + "}";
        }

        static void Main(string[] args)
        {
            KNmRemmd knmremmd = new KNmRemmd();
            IAppServerBridge bridge = knmremmd;
            IAppServer appServer = knmremmd;
            object salida, ownerData = null, parametros = 5;
            string error;
            int cuenta;

            bridge.Set_Appserver(args[0], args[1]);
            int ret = bridge.ProgramLogin(new object[] { args[2], args[3] }, out salida, out error);
            if (ret == 1)
            {
                Console.WriteLine("Ingreso rechazado: " + error);
                knmremmd.Dispose();
                return;
            }
            Console.WriteLine("ProgramLogin: " + ret + " " + Texto(salida));
            Console.WriteLine("BuscarFechaServidor: " + bridge.BuscarFechaServidor());
            Console.WriteLine("Generic: " + bridge.Generic(new object[] { "a", "b", "c" }, out salida) + " " + Texto(salida));
            bridge.ActualizarSalidas("NOM001");
            Console.WriteLine("ActualizarSalidas: hecho");
            bridge.BuscarPathProgramaArreglo(new object[] { "NOM001", "NOM002" }, "nomina", "A", args[2], out salida);
            Console.WriteLine("BuscarPathProgramaArreglo: " + Texto(salida));
            Console.WriteLine("GenerarRMT: " + bridge.GenerarRMT(new object[] { 2026, 12 }));
            bridge.AsignaEmpresa(new object[] { "EMPRESA01" });
            Console.WriteLine("AsignaEmpresa: hecho");
            Console.WriteLine("EjecutarSQL: " + bridge.EjecutarSQL(new object[] { "UPDATE NOMINA SET ESTADO = 'C'" }, out salida, out error) + " " + Texto(salida));

            Console.WriteLine("AS_ApplyUpdates: " + Texto(appServer.AS_ApplyUpdates("NOMINA", "empleado 1", 0, out cuenta, ref ownerData)) + " errores " + cuenta + " filas " + ownerData);
            Console.WriteLine("AS_GetRecords: " + appServer.AS_GetRecords("NOMINA", -1, out cuenta, 0, "SELECT * FROM NOMINA", ref parametros, ref ownerData) + " leidos " + cuenta + " " + ownerData);
            Console.WriteLine("AS_GetProviderNames: " + appServer.AS_GetProviderNames());
            Console.WriteLine("AS_GetParams: " + appServer.AS_GetParams("NOMINA", ref ownerData));
            Console.WriteLine("AS_RowRequest: " + appServer.AS_RowRequest("NOMINA", 0, 0, ref ownerData));
            Console.WriteLine("AS_DataRequest: " + appServer.AS_DataRequest("NOMINA", new object[] { "x", "y" }));
            appServer.AS_Execute("NOMINA", "DELETE FROM NOMINA", ref parametros, ref ownerData);
            Console.WriteLine("AS_Execute: hecho");
            // After Dispose, the tests expect every call to throw COMException.
            knmremmd.Dispose();
        }
    }
}
