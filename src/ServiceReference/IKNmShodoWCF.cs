namespace KNmShodoBD.ServiceReference {
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://kactus", ConfigurationName="ServiceReference.IKNmShodoWCF", SessionMode=System.ServiceModel.SessionMode.Required)]
    public interface IKNmShodoWCF {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_ApplyUpdates", ReplyAction="http://kactus/IKNmShodoWCF/AS_ApplyUpdatesResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_ApplyUpdates(string ProviderName, object Delta, int MaxErrors, out int ErrorCount, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_GetRecords", ReplyAction="http://kactus/IKNmShodoWCF/AS_GetRecordsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetRecords(string ProviderName, int Count, out int RecsOut, int Options, string CommandText, ref object[] Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_DataRequest", ReplyAction="http://kactus/IKNmShodoWCF/AS_DataRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_DataRequest(string ProviderName, object[] Data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_GetProviderNames", ReplyAction="http://kactus/IKNmShodoWCF/AS_GetProviderNamesResponse")]
        object AS_GetProviderNames();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_GetParams", ReplyAction="http://kactus/IKNmShodoWCF/AS_GetParamsResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_GetParams(string ProviderName, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_RowRequest", ReplyAction="http://kactus/IKNmShodoWCF/AS_RowRequestResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        object AS_RowRequest(string ProviderName, object Row, int RequestType, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AS_Execute", ReplyAction="http://kactus/IKNmShodoWCF/AS_ExecuteResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AS_Execute(string ProviderName, string CommandText, ref object Params, ref object OwnerData);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/ProgramLogin", ReplyAction="http://kactus/IKNmShodoWCF/ProgramLoginResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int ProgramLogin(object[] pDataIN, out object[] pDataOUT, out string pStError);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/Generic", ReplyAction="http://kactus/IKNmShodoWCF/GenericResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int Generic(object[] pDataIN, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/BuscarFechaServidor", ReplyAction="http://kactus/IKNmShodoWCF/BuscarFechaServidorResponse")]
        System.DateTime BuscarFechaServidor();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/ActualizarSalidas", ReplyAction="http://kactus/IKNmShodoWCF/ActualizarSalidasResponse")]
        void ActualizarSalidas(string pStCodProg);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/BuscarPathProgramaArreglo", ReplyAction="http://kactus/IKNmShodoWCF/BuscarPathProgramaArregloResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void BuscarPathProgramaArreglo(object[] pArrPrograma, string pStParams, string pStTipUsua, string pStCodUsua, out object[] pDataOUT);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/GenerarRMT", ReplyAction="http://kactus/IKNmShodoWCF/GenerarRMTResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int GenerarRMT(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/AsignaEmpresa", ReplyAction="http://kactus/IKNmShodoWCF/AsignaEmpresaResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        void AsignaEmpresa(object[] pDataIN);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://kactus/IKNmShodoWCF/EjecutarSQL", ReplyAction="http://kactus/IKNmShodoWCF/EjecutarSQLResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(object[]))]
        int EjecutarSQL(object[] pDataIN, out object[] pDataOUT, out string pStError);
    }
}
