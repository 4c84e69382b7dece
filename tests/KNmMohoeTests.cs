using System;
using System.Runtime.InteropServices;

using AppServer;
using Xunit;

namespace KNmMohoeBD.Tests
{
    /// <summary>
    /// Each test joins KNmMohoe as a COM client does, to the stand-in server started in-process.
    /// </summary>
    public class KNmMohoeTests : IDisposable
    {
        /// <summary>
        /// This is a fixed port, so a second host started on it only works because Iniciar stops
        /// the running one first.
        /// </summary>
        private const int Puerto = 18765;
        private readonly KNmMohoe servidor = new KNmMohoe();
        /// <summary>
        /// This is passed by reference as OwnerData to every AS_ call.
        /// </summary>
        private object propietario = null;

        public KNmMohoeTests()
        {
            // The only account is ana with password secreto; Ingresar and the login tests rely on
            // this pair.
            ServidorAplicacion.Iniciar(Puerto, "ana:secreto");
            servidor.Set_Appserver("localhost:" + Puerto, "KNmMohoeWCF");
        }

        public void Dispose()
        {
            servidor.Dispose();
        }

        private void Ingresar()
        {
            object datos;
            string error;
            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
        }

        /// <summary>
        /// The server then takes two seconds on each call, and the client waits one.
        /// </summary>
        private void Demorar()
        {
            ServidorAplicacion.Demora = 2000;
            // Reads the client's private field "com" by reflection and casts it to
            // IContextChannel. With a server delay of 2000 ms and a 1 s timeout, the next call
            // times out. Demora is static, so it slows every logged-in session until it is reset.
            object canal = typeof(KNmMohoe).GetField("com", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(servidor);
            ((System.ServiceModel.IContextChannel)canal).OperationTimeout = TimeSpan.FromSeconds(1);
        }

        [Fact]
        public void ProgramLogin_AceptaElParDadoYRechazaOtro()
        {
            object datos;
            string error;
            Assert.Equal(1, servidor.ProgramLogin(new object[] { "ana", "mala" }, out datos, out error));
            Assert.Equal("El usuario o la clave no son correctos", error);

            Assert.Equal(0, servidor.ProgramLogin(new object[] { "ana", "secreto" }, out datos, out error));
            Assert.Equal(new object[] { "ana" }, (object[])datos);
        }

        [Fact]
        public void Generic_EnviaLosDatosYDBNullComoCadenaVacia()
        {
            Ingresar();
            object datos;
            Assert.Equal(2, servidor.Generic(new object[] { 1, "a" }, out datos));
            Assert.Equal(new object[] { 1, "a" }, (object[])datos);

            Assert.Equal(1, servidor.Generic(DBNull.Value, out datos));
            Assert.Equal(new object[] { "" }, (object[])datos);

            // Data that is neither an object[] nor DBNull.Value fails on the client with
            // InvalidCastException.
            Assert.Throws<InvalidCastException>(() => servidor.Generic("a", out datos));
        }

        [Fact]
        public void BuscarFechaServidor_DevuelveLaHoraDelServidor()
        {
            Ingresar();
            // Client and server share the machine's clock, so a one-minute window on each side is
            // enough.
            Assert.InRange(servidor.BuscarFechaServidor(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        }

        [Fact]
        public void EjecutarSQL_UsaLaEmpresaAsignadaYDevuelveElError()
        {
            Ingresar();
            servidor.AsignaEmpresa(new object[] { "EMP01" });
            object datos;
            string error;
            Assert.Equal(0, servidor.EjecutarSQL(new object[] { "SELECT 1" }, out datos, out error));
            Assert.Equal(new object[] { "ana", "EMP01", "SELECT 1" }, (object[])datos);

            Assert.Equal(1, servidor.EjecutarSQL(new object[] { " " }, out datos, out error));
            Assert.Equal("La sentencia SQL esta vacia", error);

            // A statement that timed out may have run: it is not sent again.
            Demorar();
            COMException ex = Assert.Throws<COMException>(() => servidor.EjecutarSQL(new object[] { "DELETE FROM T" }, out datos, out error));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void ActualizarSalidas_LlegaAlServidorConElCodigo()
        {
            Ingresar();
            System.IO.TextWriter consola = Console.Out;
            System.IO.StringWriter salida = new System.IO.StringWriter();
            Console.SetOut(salida);
            try
            {
                servidor.ActualizarSalidas("P042");
            }
            finally
            {
                Console.SetOut(consola);
            }
            Assert.Contains("ana: ActualizarSalidas P042", salida.ToString());
        }

        [Fact]
        public void BuscarPathProgramaArreglo_DevuelveUnaRutaPorPrograma()
        {
            Ingresar();
            object datos;
            servidor.BuscarPathProgramaArreglo(new object[] { "P1", "P2" }, "x=1", "A", "ana", out datos);
            Assert.Equal(new object[] { "A/ana/P1?x=1", "A/ana/P2?x=1" }, (object[])datos);
        }

        [Fact]
        public void GenerarRMT_DevuelveLaRespuestaDelServidor()
        {
            Ingresar();
            Assert.Equal(3, servidor.GenerarRMT(new object[] { 1, 2, 3 }));
        }

        [Fact]
        public void AS_ApplyUpdates_YAS_GetRecords_GuardanYLeenFilas()
        {
            Ingresar();
            int errores, leidos;
            object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            Assert.Equal(DBNull.Value, servidor.AS_ApplyUpdates("Lectura", delta, 0, out errores, ref propietario));
            Assert.Equal(0, errores);

            object parametros = new object[] { 1 };
            // A Count of 1 takes only the first stored row.
            object filas = servidor.AS_GetRecords("Lectura", 1, out leidos, 0, null, ref parametros, ref propietario);
            Assert.Equal(new object[] { new object[] { 1, "uno" } }, (object[])filas);
            Assert.Equal(1, leidos);
            // After the call, the client is expected to leave an empty string in the ref parameter
            // rather than the array it sent.
            Assert.Equal("", parametros);
            Assert.Contains("Lectura", (string)servidor.AS_GetProviderNames());

            // Updates that timed out may have been applied: they are not sent again.
            Demorar();
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_ApplyUpdates("Lectura", new object[] { new object[] { 3, "tres" } }, 0, out errores, ref propietario));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
            // Waits out the server's two-second delay so the timed-out update finishes. The client
            // then reconnects and logs in again. The stored rows are the 2 from the first update
            // plus 1, giving 3; a resent update would have given 4.
            System.Threading.Thread.Sleep(2000);
            ServidorAplicacion.Demora = 0;
            servidor.Set_Appserver("localhost:" + Puerto, "KNmMohoeWCF");
            Ingresar();
            Assert.Equal(3, ((object[])servidor.AS_GetRecords("Lectura", -1, out leidos, 0, null, ref parametros, ref propietario)).Length);
        }

        [Fact]
        public void AS_GetRecords_EnviaParamsComoArreglo()
        {
            Ingresar();
            int leidos;
            object[] casos = { DBNull.Value, 5, new object[] { 1, "a" } };
            object[] enviados = { new object[] { "" }, new object[] { 5 }, new object[] { 1, "a" } };
            for (int i = 0; i < casos.Length; i++)
            {
                object parametros = casos[i];
                servidor.AS_GetRecords("Parametros", -1, out leidos, 0, "", ref parametros, ref propietario);
                Assert.Equal(enviados[i], (object[])servidor.AS_GetParams("Parametros", ref propietario));
            }
        }

        [Fact]
        public void AS_DataRequest_EnviaLosDatosYDBNullComoCadenaVacia()
        {
            Ingresar();
            Assert.Equal(2, servidor.AS_DataRequest("Datos", new object[] { 1, 2 }));
            // DBNull.Value counts as one element; an int is neither an array nor DBNull.Value and
            // fails on the client.
            Assert.Equal(1, servidor.AS_DataRequest("Datos", DBNull.Value));
            Assert.Throws<InvalidCastException>(() => servidor.AS_DataRequest("Datos", 7));
        }

        [Fact]
        public void AS_RowRequest_DevuelveLasFilasDeLaClave()
        {
            Ingresar();
            int errores;
            object delta = new object[] { new object[] { 1, "uno" }, new object[] { 2, "dos" } };
            servidor.AS_ApplyUpdates("Filas", delta, 0, out errores, ref propietario);
            Assert.Equal(new object[] { new object[] { 2, "dos" } }, (object[])servidor.AS_RowRequest("Filas", 2, 0, ref propietario));
        }

        [Fact]
        public void AS_Execute_EnviaElComandoYSusParametros()
        {
            Ingresar();
            object parametros = new object[] { 7 };
            servidor.AS_Execute("Comando", "UPDATE T SET A = :A", ref parametros, ref propietario);
            Assert.Equal(new object[] { 7 }, (object[])servidor.AS_GetParams("Comando", ref propietario));
        }

        [Fact]
        public void FaultException_LlegaComoCOMExceptionConSuMensaje()
        {
            object datos;
            COMException ex = Assert.Throws<COMException>(() => servidor.Generic(new object[] { 1 }, out datos));
            Assert.Equal("La sesion no ha ingresado: Generic 1", ex.Message);
        }

        [Fact]
        public void ConexionPerdida_SeReconectaYRepiteElIngreso()
        {
            Ingresar();
            int leidos;
            object parametros = DBNull.Value;
            // The restart drops the session, and the call that follows is expected to succeed
            // after the client reconnects and logs in again.
            ServidorAplicacion.Iniciar(Puerto, "ana:secreto");
            Assert.IsType<object[]>(servidor.AS_GetRecords("Reconexion", -1, out leidos, 0, "", ref parametros, ref propietario));

            // A replayed login that the server refuses gives its reason.
            ServidorAplicacion.Iniciar(Puerto, "luis:otra");
            // The new host only knows luis, so ana's replayed login is refused and its reason
            // becomes the exception message.
            COMException ex = Assert.Throws<COMException>(() => servidor.AS_GetRecords("Reconexion", -1, out leidos, 0, "", ref parametros, ref propietario));
            Assert.Equal("El usuario o la clave no son correctos", ex.Message);
        }

        [Fact]
        public void ConexionPerdida_SinReintentoDaElTextoDeInactividad()
        {
            Ingresar();
            object datos;
            ServidorAplicacion.Iniciar(Puerto, "ana:secreto");
            // Generic is expected to fail after the restart, with the inactivity text instead of a
            // replayed login.
            COMException ex = Assert.Throws<COMException>(() => servidor.Generic(new object[] { 1 }, out datos));
            Assert.Contains("El tiempo de inactividad ha sido superado", ex.Message);
        }

        [Fact]
        public void Dispose_NoFallaTrasPerderLaConexionYCierraElCanal()
        {
            Ingresar();
            ServidorAplicacion.Iniciar(Puerto, "ana:secreto");
            // The session is lost, so this call fails; the Dispose that follows must not throw.
            Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            servidor.Dispose();

            // After Dispose, Set_Appserver and a new login make the client usable again.
            servidor.Set_Appserver("localhost:" + Puerto, "KNmMohoeWCF");
            Ingresar();
            servidor.Dispose();
            // Once disposed, the client is expected to report calls as a COMException whose
            // message names ObjectDisposedException.
            COMException ex = Assert.Throws<COMException>(() => servidor.BuscarFechaServidor());
            Assert.Contains("ObjectDisposedException", ex.Message);
        }
    }
}
