using System;
using System.Runtime.InteropServices;

using AppServer;
using KNmMohoeBD;
using Xunit;

namespace KNmMohoeBD.Tests
{
    /// <summary>
    /// Each test joins KNmMohoe as a COM client does, to the stand-in server started in-process.
    /// </summary>
    public class KNmMohoeTests : IDisposable
    {
        private const int Puerto = 18765;
        private readonly KNmMohoe servidor = new KNmMohoe();
        private object propietario = null;

        public KNmMohoeTests()
        {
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
    }
}
