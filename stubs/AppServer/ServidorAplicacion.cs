// Stand-in for the application server: it serves the contract of IKNmMohoeWCF over the binding that
// ServiceWrapper uses, so the library's calls can run. It keeps its users and providers' rows in
// memory, runs no SQL and has no database; each answer is made from the call's own data.
using System;
using System.Collections.Generic;
using System.Linq;
using System.ServiceModel;

using KNmMohoeBD.ServiceReference;
using KactusDiscovery;

namespace AppServer
{
    // Mono sends a FaultException's own message only with IncludeExceptionDetailInFaults.
    [ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, IncludeExceptionDetailInFaults = true)]
    public class ServidorAplicacion : IKNmMohoeWCF
    {
        private static ServiceHost host;
        private static Dictionary<string, string> usuarios;
        private static readonly Dictionary<string, List<object>> filas = new Dictionary<string, List<object>>();
        private static readonly Dictionary<string, object> parametros = new Dictionary<string, object>();

        /// <summary>
        /// Milliseconds that each call of a session that has logged in waits before it is served,
        /// so a test can make the client time out. Iniciar sets it back to 0.
        /// </summary>
        public static int Demora;

        private string usuario;
        private string empresa = "";

        /// <summary>
        /// mono AppServer.exe PORT USER:PASSWORD [USER:PASSWORD ...]
        /// </summary>
        public static void Main(string[] args)
        {
            Iniciar(int.Parse(args[0]), args.Skip(1).ToArray());
            Console.WriteLine("Servidor en net.tcp://localhost:" + args[0] + "/KNmMohoeWCF");
            System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
        }

        /// <summary>
        /// Starts the host with the given USER:PASSWORD pairs, stopping the one that runs, if any.
        /// </summary>
        public static void Iniciar(int puerto, params string[] pares)
        {
            Detener();
            Demora = 0;
            usuarios = pares.Select(p => p.Split(new[] { ':' }, 2)).ToDictionary(p => p[0], p => p[1]);
            host = new ServiceHost(typeof(ServidorAplicacion));
            System.ServiceModel.Description.ServiceEndpoint punto = host.AddServiceEndpoint(typeof(IKNmMohoeWCF), new NetTcpBinding(SecurityMode.None), "net.tcp://localhost:" + puerto + "/KNmMohoeWCF");
            SerializadorTiposConocidos.Aplicar(punto.Contract);
            host.Open();
        }

        /// <summary>
        /// Drops every session and stops listening.
        /// </summary>
        public static void Detener()
        {
            if (host != null)
                host.Abort();
            host = null;
        }

        private void Atender(string linea)
        {
            if (usuario == null)
                throw new FaultException("La sesion no ha ingresado: " + linea);
            Console.WriteLine(usuario + ": " + linea);
            System.Threading.Thread.Sleep(Demora);
        }

        private static List<object> Filas(string proveedor)
        {
            List<object> lista;
            if (!filas.TryGetValue(proveedor, out lista))
                filas[proveedor] = lista = new List<object>();
            return lista;
        }

        public int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string clave;
            string nombre = Convert.ToString(pDataIN[0]);
            Console.WriteLine("ProgramLogin " + nombre);
            if (usuarios.TryGetValue(nombre, out clave) && clave == Convert.ToString(pDataIN[1]))
            {
                usuario = nombre;
                pDataOUT = new object[] { nombre };
                pStError = "";
                return 0;
            }
            pDataOUT = null;
            pStError = "El usuario o la clave no son correctos";
            return 1;
        }

        public int Generic(object[] pDataIN, out object[] pDataOUT)
        {
            Atender("Generic " + pDataIN.Length);
            pDataOUT = pDataIN;
            return pDataIN.Length;
        }

        public DateTime BuscarFechaServidor()
        {
            Atender("BuscarFechaServidor");
            return DateTime.Now;
        }

        public void ActualizarSalidas(string pStCodProg)
        {
            Atender("ActualizarSalidas " + pStCodProg);
        }

        public void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT)
        {
            Atender("BuscarPathProgramaArreglo " + pArrPrograma.Length);
            pDataOUT = pArrPrograma.Select(p => (object)(pStTipUsua + "/" + pStCodUsua + "/" + p + "?" + pStParams)).ToArray();
        }

        public int GenerarRMT(object[] pDataIN)
        {
            Atender("GenerarRMT " + pDataIN.Length);
            return pDataIN.Length;
        }

        public void AsignaEmpresa(object[] pDataIN)
        {
            Atender("AsignaEmpresa " + pDataIN[0]);
            empresa = Convert.ToString(pDataIN[0]);
        }

        public int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError)
        {
            string sentencia = Convert.ToString(pDataIN[0]);
            Atender("EjecutarSQL " + sentencia);
            pDataOUT = null;
            pStError = "";
            if (String.IsNullOrWhiteSpace(sentencia))
            {
                pStError = "La sentencia SQL esta vacia";
                return 1;
            }
            pDataOUT = new object[] { usuario, empresa, sentencia };
            return 0;
        }

        public object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData)
        {
            Atender("AS_ApplyUpdates " + ProviderName);
            lock (filas)
                Filas(ProviderName).AddRange((object[])Delta);
            ErrorCount = 0;
            return null;
        }

        public object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData)
        {
            Atender("AS_GetRecords " + ProviderName);
            lock (filas)
            {
                parametros[ProviderName] = Params;
                List<object> lista = Filas(ProviderName);
                object[] leidas = lista.Take(Count == -1 ? lista.Count : Count).ToArray();
                RecsOut = leidas.Length;
                return leidas;
            }
        }

        public object AS_DataRequest(string ProviderName, object[] Data)
        {
            Atender("AS_DataRequest " + ProviderName);
            return Data.Length;
        }

        public object AS_GetProviderNames()
        {
            Atender("AS_GetProviderNames");
            lock (filas)
                return String.Join(",", filas.Keys);
        }

        public object AS_GetParams(string ProviderName, ref object OwnerData)
        {
            Atender("AS_GetParams " + ProviderName);
            object guardados;
            lock (filas)
                parametros.TryGetValue(ProviderName, out guardados);
            return guardados;
        }

        public object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData)
        {
            Atender("AS_RowRequest " + ProviderName);
            lock (filas)
                return Filas(ProviderName).Where(f => Equals(((object[])f)[0], Row)).ToArray();
        }

        public void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData)
        {
            Atender("AS_Execute " + ProviderName + " " + CommandText);
            lock (filas)
                parametros[ProviderName] = Params;
        }
    }
}
