/*
 * Connects to the application server named by the first two arguments, logs in with the user and
 * password that follow, then makes a few calls and prints what each one returns. The login must
 * succeed before the other calls. The same session is used for a date query, one SQL statement, a
 * write of two rows and a read of the "Empleados" provider. The using block disposes the
 * connection when Main ends, including the early return on a refused login.
 */
using System;

using KNmMohoeBD;

namespace Ejemplo
{
    /// <summary>
    /// Uses the library as a COM client does: mono Ejemplo.exe SERVER SERVICE USER PASSWORD
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            using (KNmMohoe servidor = new KNmMohoe())
            {
                servidor.Set_Appserver(args[0], args[1]);

                object datos;
                string error;
                // A result of 1 is a refused login, with the reason in error; the program stops
                // before any other call.
                if (servidor.ProgramLogin(new object[] { args[2], args[3] }, out datos, out error) == 1)
                {
                    Console.WriteLine("Ingreso rechazado: " + error);
                    return;
                }
                Console.WriteLine("Ingreso: " + String.Join(", ", (object[])datos));
                Console.WriteLine("Fecha del servidor: " + servidor.BuscarFechaServidor());

                // datos is reused here: when EjecutarSQL leaves it null, the error text is printed
                // instead of the returned values.
                int resultado = servidor.EjecutarSQL(new object[] { "SELECT * FROM EMPLEADOS" }, out datos, out error);
                Console.WriteLine("EjecutarSQL: " + resultado + " " + (datos == null ? error : String.Join(", ", (object[])datos)));

                object propietario = null;
                int errores;
                // Each element of the delta is one row, given as an object[] of its field values.
                object delta = new object[] { new object[] { 1, "Ana" }, new object[] { 2, "Luis" } };
                servidor.AS_ApplyUpdates("Empleados", delta, 0, out errores, ref propietario);
                Console.WriteLine("AS_ApplyUpdates: " + errores + " errores");

                int leidos;
                // The tests check that DBNull.Value reaches the server as a one-element array
                // holding an empty string.
                object parametros = DBNull.Value;
                // A Count of -1 is what the tests also pass to read every stored row.
                object[] registros = (object[])servidor.AS_GetRecords("Empleados", -1, out leidos, 0, "", ref parametros, ref propietario);
                Console.WriteLine("AS_GetRecords: " + leidos + " registros");
                foreach (object[] registro in registros)
                    Console.WriteLine("  " + String.Join(", ", registro));
            }
        }
    }
}
