using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.ServiceModel.Description;

namespace KactusDiscovery
{
    /// <summary>
    /// Hands the serializer each operation's own ServiceKnownType list. Mono's formatter passes an
    /// empty list, and an object[] in an object-typed slot then fails on both sides.
    /// </summary>
    public class SerializadorTiposConocidos : DataContractSerializerOperationBehavior
    {
        private OperationDescription operacion;

        public SerializadorTiposConocidos(OperationDescription operacion) : base(operacion)
        {
            this.operacion = operacion;
        }

        public override XmlObjectSerializer CreateSerializer(Type type, string name, string ns, IList<Type> knownTypes)
        {
            return base.CreateSerializer(type, name, ns, operacion.KnownTypes);
        }

        /// <summary>
        /// Puts this behaviour in place of the DataContractSerializerOperationBehavior of each
        /// operation of the contract, on the client's factory or on the server's endpoint.
        /// </summary>
        public static void Aplicar(ContractDescription contrato)
        {
            foreach (OperationDescription operacion in contrato.Operations)
            {
                operacion.Behaviors.Remove<DataContractSerializerOperationBehavior>();
                operacion.Behaviors.Add(new SerializadorTiposConocidos(operacion));
            }
        }
    }
}
