using System;
using System.ServiceModel;

namespace KNmMohoeBD.ServiceReference
{
   [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
   [ServiceContract(ConfigurationName = "ServiceReference.IKNmMohoeWCF", SessionMode = SessionMode.Required, Namespace = "http://kactus")]
    #region Interfaz
    public interface IKNmMohoeWCF
    {
        #region AppServer

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_ApplyUpdates", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_ApplyUpdatesResponse"), ServiceKnownType(typeof(Object[]))]
        Object AS_ApplyUpdates(String ProviderName, Object Delta, Int32 MaxErrors, out Int32 ErrorCount, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_GetRecords", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_GetRecordsResponse"), ServiceKnownType(typeof(Object[]))]
        Object AS_GetRecords(String ProviderName, Int32 Count, out Int32 RecsOut, Int32 Options, String CommandText, ref Object[] Params, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_DataRequest", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_DataRequestResponse"), ServiceKnownType(typeof(Object[]))]
        Object AS_DataRequest(String ProviderName, Object[] Data);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_GetProviderNames", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_GetProviderNamesResponse")]
        Object AS_GetProviderNames();

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_GetParams", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_GetParamsResponse"), ServiceKnownType(typeof(Object[]))]
        Object AS_GetParams(String ProviderName, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_RowRequest", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_RowRequestResponse"), ServiceKnownType(typeof(Object[]))]
        Object AS_RowRequest(String ProviderName, Object Row, Int32 RequestType, ref Object OwnerData);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AS_Execute", ReplyAction = "http://kactus/IKNmMohoeWCF/AS_ExecuteResponse"), ServiceKnownType(typeof(Object[]))]
        void AS_Execute(String ProviderName, String CommandText, ref Object Params, ref Object OwnerData);
        #endregion

        #region Generico

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/ProgramLogin", ReplyAction = "http://kactus/IKNmMohoeWCF/ProgramLoginResponse"), ServiceKnownType(typeof(Object[]))]
        Int32 ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/Generic", ReplyAction = "http://kactus/IKNmMohoeWCF/GenericResponse"), ServiceKnownType(typeof(Object[]))]
        Int32 Generic(object[] pDataIN, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/BuscarFechaServidor", ReplyAction = "http://kactus/IKNmMohoeWCF/BuscarFechaServidorResponse")]
        DateTime BuscarFechaServidor();

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/ActualizarSalidas", ReplyAction = "http://kactus/IKNmMohoeWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/BuscarPathProgramaArreglo", ReplyAction = "http://kactus/IKNmMohoeWCF/BuscarPathProgramaArregloResponse" ), ServiceKnownType(typeof(Object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/GenerarRMT", ReplyAction = "http://kactus/IKNmMohoeWCF/GenerarRMTResponse"), ServiceKnownType(typeof(Object[]))]
        int GenerarRMT(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/AsignaEmpresa", ReplyAction = "http://kactus/IKNmMohoeWCF/AsignaEmpresaResponse"), ServiceKnownType(typeof(Object[]))]
        void AsignaEmpresa(object[] pDataIN);

        [OperationContract(Action = "http://kactus/IKNmMohoeWCF/EjecutarSQL", ReplyAction = "http://kactus/IKNmMohoeWCF/EjecutarSQLResponse"), ServiceKnownType(typeof(Object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);

        #endregion
    }
    #endregion

    
}
