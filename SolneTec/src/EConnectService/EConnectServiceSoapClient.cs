namespace SolneTec.EConnectService {
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class EConnectServiceSoapClient : System.ServiceModel.ClientBase<EConnectServiceSoap>, EConnectServiceSoap {
        
        public EConnectServiceSoapClient() {
        }
        
        public EConnectServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }

        public EConnectServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EConnectServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }

        public EConnectServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.LoginResponse1 SolneTec.EConnectService.EConnectServiceSoap.Login(SolneTec.EConnectService.LoginRequest request) {
            return base.Channel.Login(request);
        }

        public SolneTec.EConnectService.LoginResponse Login(SolneTec.EConnectService.Login Login1) {
            SolneTec.EConnectService.LoginRequest inValue = new SolneTec.EConnectService.LoginRequest();
            inValue.Login = Login1;
            SolneTec.EConnectService.LoginResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).Login(inValue);
            return retVal.LoginResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.LoginResponse1> SolneTec.EConnectService.EConnectServiceSoap.LoginAsync(SolneTec.EConnectService.LoginRequest request) {
            return base.Channel.LoginAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.LoginResponse1> LoginAsync(SolneTec.EConnectService.Login Login) {
            SolneTec.EConnectService.LoginRequest inValue = new SolneTec.EConnectService.LoginRequest();
            inValue.Login = Login;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).LoginAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetInboxDocumentsResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocuments(SolneTec.EConnectService.GetInboxDocumentsRequest request) {
            return base.Channel.GetInboxDocuments(request);
        }

        public SolneTec.EConnectService.GetInboxDocumentsResponse GetInboxDocuments(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocuments GetInboxDocuments1) {
            SolneTec.EConnectService.GetInboxDocumentsRequest inValue = new SolneTec.EConnectService.GetInboxDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocuments = GetInboxDocuments1;
            SolneTec.EConnectService.GetInboxDocumentsResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocuments(inValue);
            return retVal.GetInboxDocumentsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentsResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocumentsAsync(SolneTec.EConnectService.GetInboxDocumentsRequest request) {
            return base.Channel.GetInboxDocumentsAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentsResponse1> GetInboxDocumentsAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocuments GetInboxDocuments) {
            SolneTec.EConnectService.GetInboxDocumentsRequest inValue = new SolneTec.EConnectService.GetInboxDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocuments = GetInboxDocuments;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocumentsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetInboxDocumentResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocument(SolneTec.EConnectService.GetInboxDocumentRequest request) {
            return base.Channel.GetInboxDocument(request);
        }

        public SolneTec.EConnectService.GetInboxDocumentResponse GetInboxDocument(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocument GetInboxDocument1) {
            SolneTec.EConnectService.GetInboxDocumentRequest inValue = new SolneTec.EConnectService.GetInboxDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocument = GetInboxDocument1;
            SolneTec.EConnectService.GetInboxDocumentResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocument(inValue);
            return retVal.GetInboxDocumentResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocumentAsync(SolneTec.EConnectService.GetInboxDocumentRequest request) {
            return base.Channel.GetInboxDocumentAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentResponse1> GetInboxDocumentAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocument GetInboxDocument) {
            SolneTec.EConnectService.GetInboxDocumentRequest inValue = new SolneTec.EConnectService.GetInboxDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocument = GetInboxDocument;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocumentAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.SetInboxDocumentStatusResponse1 SolneTec.EConnectService.EConnectServiceSoap.SetInboxDocumentStatus(SolneTec.EConnectService.SetInboxDocumentStatusRequest request) {
            return base.Channel.SetInboxDocumentStatus(request);
        }

        public SolneTec.EConnectService.SetInboxDocumentStatusResponse SetInboxDocumentStatus(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.SetInboxDocumentStatus SetInboxDocumentStatus1) {
            SolneTec.EConnectService.SetInboxDocumentStatusRequest inValue = new SolneTec.EConnectService.SetInboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.SetInboxDocumentStatus = SetInboxDocumentStatus1;
            SolneTec.EConnectService.SetInboxDocumentStatusResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).SetInboxDocumentStatus(inValue);
            return retVal.SetInboxDocumentStatusResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.SetInboxDocumentStatusResponse1> SolneTec.EConnectService.EConnectServiceSoap.SetInboxDocumentStatusAsync(SolneTec.EConnectService.SetInboxDocumentStatusRequest request) {
            return base.Channel.SetInboxDocumentStatusAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.SetInboxDocumentStatusResponse1> SetInboxDocumentStatusAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.SetInboxDocumentStatus SetInboxDocumentStatus) {
            SolneTec.EConnectService.SetInboxDocumentStatusRequest inValue = new SolneTec.EConnectService.SetInboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.SetInboxDocumentStatus = SetInboxDocumentStatus;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).SetInboxDocumentStatusAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetInboxDocumentStatusResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocumentStatus(SolneTec.EConnectService.GetInboxDocumentStatusRequest request) {
            return base.Channel.GetInboxDocumentStatus(request);
        }

        public SolneTec.EConnectService.GetInboxDocumentStatusResponse GetInboxDocumentStatus(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocumentStatus GetInboxDocumentStatus1) {
            SolneTec.EConnectService.GetInboxDocumentStatusRequest inValue = new SolneTec.EConnectService.GetInboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocumentStatus = GetInboxDocumentStatus1;
            SolneTec.EConnectService.GetInboxDocumentStatusResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocumentStatus(inValue);
            return retVal.GetInboxDocumentStatusResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentStatusResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetInboxDocumentStatusAsync(SolneTec.EConnectService.GetInboxDocumentStatusRequest request) {
            return base.Channel.GetInboxDocumentStatusAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetInboxDocumentStatusResponse1> GetInboxDocumentStatusAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetInboxDocumentStatus GetInboxDocumentStatus) {
            SolneTec.EConnectService.GetInboxDocumentStatusRequest inValue = new SolneTec.EConnectService.GetInboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.GetInboxDocumentStatus = GetInboxDocumentStatus;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetInboxDocumentStatusAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetOutboxDocumentsResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocuments(SolneTec.EConnectService.GetOutboxDocumentsRequest request) {
            return base.Channel.GetOutboxDocuments(request);
        }

        public SolneTec.EConnectService.GetOutboxDocumentsResponse GetOutboxDocuments(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocuments GetOutboxDocuments1) {
            SolneTec.EConnectService.GetOutboxDocumentsRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocuments = GetOutboxDocuments1;
            SolneTec.EConnectService.GetOutboxDocumentsResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocuments(inValue);
            return retVal.GetOutboxDocumentsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentsResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocumentsAsync(SolneTec.EConnectService.GetOutboxDocumentsRequest request) {
            return base.Channel.GetOutboxDocumentsAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentsResponse1> GetOutboxDocumentsAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocuments GetOutboxDocuments) {
            SolneTec.EConnectService.GetOutboxDocumentsRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocuments = GetOutboxDocuments;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocumentsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetOutboxDocumentResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocument(SolneTec.EConnectService.GetOutboxDocumentRequest request) {
            return base.Channel.GetOutboxDocument(request);
        }

        public SolneTec.EConnectService.GetOutboxDocumentResponse GetOutboxDocument(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocument GetOutboxDocument1) {
            SolneTec.EConnectService.GetOutboxDocumentRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocument = GetOutboxDocument1;
            SolneTec.EConnectService.GetOutboxDocumentResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocument(inValue);
            return retVal.GetOutboxDocumentResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocumentAsync(SolneTec.EConnectService.GetOutboxDocumentRequest request) {
            return base.Channel.GetOutboxDocumentAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentResponse1> GetOutboxDocumentAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocument GetOutboxDocument) {
            SolneTec.EConnectService.GetOutboxDocumentRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocument = GetOutboxDocument;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocumentAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetOutboxDocumentStatusResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocumentStatus(SolneTec.EConnectService.GetOutboxDocumentStatusRequest request) {
            return base.Channel.GetOutboxDocumentStatus(request);
        }

        public SolneTec.EConnectService.GetOutboxDocumentStatusResponse GetOutboxDocumentStatus(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocumentStatus GetOutboxDocumentStatus1) {
            SolneTec.EConnectService.GetOutboxDocumentStatusRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocumentStatus = GetOutboxDocumentStatus1;
            SolneTec.EConnectService.GetOutboxDocumentStatusResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocumentStatus(inValue);
            return retVal.GetOutboxDocumentStatusResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentStatusResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetOutboxDocumentStatusAsync(SolneTec.EConnectService.GetOutboxDocumentStatusRequest request) {
            return base.Channel.GetOutboxDocumentStatusAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetOutboxDocumentStatusResponse1> GetOutboxDocumentStatusAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetOutboxDocumentStatus GetOutboxDocumentStatus) {
            SolneTec.EConnectService.GetOutboxDocumentStatusRequest inValue = new SolneTec.EConnectService.GetOutboxDocumentStatusRequest();
            inValue.Authentication = Authentication;
            inValue.GetOutboxDocumentStatus = GetOutboxDocumentStatus;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetOutboxDocumentStatusAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetDocumentsResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetDocuments(SolneTec.EConnectService.GetDocumentsRequest request) {
            return base.Channel.GetDocuments(request);
        }

        public SolneTec.EConnectService.GetDocumentsResponse GetDocuments(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocuments GetDocuments1) {
            SolneTec.EConnectService.GetDocumentsRequest inValue = new SolneTec.EConnectService.GetDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocuments = GetDocuments1;
            SolneTec.EConnectService.GetDocumentsResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocuments(inValue);
            return retVal.GetDocumentsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentsResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetDocumentsAsync(SolneTec.EConnectService.GetDocumentsRequest request) {
            return base.Channel.GetDocumentsAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentsResponse1> GetDocumentsAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocuments GetDocuments) {
            SolneTec.EConnectService.GetDocumentsRequest inValue = new SolneTec.EConnectService.GetDocumentsRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocuments = GetDocuments;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocumentsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetDocumentResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetDocument(SolneTec.EConnectService.GetDocumentRequest request) {
            return base.Channel.GetDocument(request);
        }

        public SolneTec.EConnectService.GetDocumentResponse GetDocument(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocument GetDocument1) {
            SolneTec.EConnectService.GetDocumentRequest inValue = new SolneTec.EConnectService.GetDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocument = GetDocument1;
            SolneTec.EConnectService.GetDocumentResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocument(inValue);
            return retVal.GetDocumentResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetDocumentAsync(SolneTec.EConnectService.GetDocumentRequest request) {
            return base.Channel.GetDocumentAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentResponse1> GetDocumentAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocument GetDocument) {
            SolneTec.EConnectService.GetDocumentRequest inValue = new SolneTec.EConnectService.GetDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocument = GetDocument;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocumentAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.SendDocumentResponse1 SolneTec.EConnectService.EConnectServiceSoap.SendDocument(SolneTec.EConnectService.SendDocumentRequest request) {
            return base.Channel.SendDocument(request);
        }

        public SolneTec.EConnectService.SendDocumentResponse SendDocument(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.SendDocument SendDocument1) {
            SolneTec.EConnectService.SendDocumentRequest inValue = new SolneTec.EConnectService.SendDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.SendDocument = SendDocument1;
            SolneTec.EConnectService.SendDocumentResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).SendDocument(inValue);
            return retVal.SendDocumentResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.SendDocumentResponse1> SolneTec.EConnectService.EConnectServiceSoap.SendDocumentAsync(SolneTec.EConnectService.SendDocumentRequest request) {
            return base.Channel.SendDocumentAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.SendDocumentResponse1> SendDocumentAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.SendDocument SendDocument) {
            SolneTec.EConnectService.SendDocumentRequest inValue = new SolneTec.EConnectService.SendDocumentRequest();
            inValue.Authentication = Authentication;
            inValue.SendDocument = SendDocument;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).SendDocumentAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetDocumentPdfResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetDocumentPdf(SolneTec.EConnectService.GetDocumentPdfRequest request) {
            return base.Channel.GetDocumentPdf(request);
        }

        public SolneTec.EConnectService.GetDocumentPdfResponse GetDocumentPdf(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocumentPdf GetDocumentPdf1) {
            SolneTec.EConnectService.GetDocumentPdfRequest inValue = new SolneTec.EConnectService.GetDocumentPdfRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocumentPdf = GetDocumentPdf1;
            SolneTec.EConnectService.GetDocumentPdfResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocumentPdf(inValue);
            return retVal.GetDocumentPdfResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentPdfResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetDocumentPdfAsync(SolneTec.EConnectService.GetDocumentPdfRequest request) {
            return base.Channel.GetDocumentPdfAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetDocumentPdfResponse1> GetDocumentPdfAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetDocumentPdf GetDocumentPdf) {
            SolneTec.EConnectService.GetDocumentPdfRequest inValue = new SolneTec.EConnectService.GetDocumentPdfRequest();
            inValue.Authentication = Authentication;
            inValue.GetDocumentPdf = GetDocumentPdf;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetDocumentPdfAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetPartiesResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetParties(SolneTec.EConnectService.GetPartiesRequest request) {
            return base.Channel.GetParties(request);
        }

        public SolneTec.EConnectService.GetPartiesResponse GetParties(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetParties GetParties1) {
            SolneTec.EConnectService.GetPartiesRequest inValue = new SolneTec.EConnectService.GetPartiesRequest();
            inValue.Authentication = Authentication;
            inValue.GetParties = GetParties1;
            SolneTec.EConnectService.GetPartiesResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetParties(inValue);
            return retVal.GetPartiesResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetPartiesResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetPartiesAsync(SolneTec.EConnectService.GetPartiesRequest request) {
            return base.Channel.GetPartiesAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetPartiesResponse1> GetPartiesAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetParties GetParties) {
            SolneTec.EConnectService.GetPartiesRequest inValue = new SolneTec.EConnectService.GetPartiesRequest();
            inValue.Authentication = Authentication;
            inValue.GetParties = GetParties;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetPartiesAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetPartyResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetParty(SolneTec.EConnectService.GetPartyRequest request) {
            return base.Channel.GetParty(request);
        }

        public SolneTec.EConnectService.GetPartyResponse GetParty(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetParty GetParty1) {
            SolneTec.EConnectService.GetPartyRequest inValue = new SolneTec.EConnectService.GetPartyRequest();
            inValue.Authentication = Authentication;
            inValue.GetParty = GetParty1;
            SolneTec.EConnectService.GetPartyResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetParty(inValue);
            return retVal.GetPartyResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetPartyResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetPartyAsync(SolneTec.EConnectService.GetPartyRequest request) {
            return base.Channel.GetPartyAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetPartyResponse1> GetPartyAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetParty GetParty) {
            SolneTec.EConnectService.GetPartyRequest inValue = new SolneTec.EConnectService.GetPartyRequest();
            inValue.Authentication = Authentication;
            inValue.GetParty = GetParty;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetPartyAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetAccountDetailsResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetAccountDetails(SolneTec.EConnectService.GetAccountDetailsRequest request) {
            return base.Channel.GetAccountDetails(request);
        }

        public SolneTec.EConnectService.GetAccountDetailsResponse GetAccountDetails(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetAccountDetails GetAccountDetails1) {
            SolneTec.EConnectService.GetAccountDetailsRequest inValue = new SolneTec.EConnectService.GetAccountDetailsRequest();
            inValue.Authentication = Authentication;
            inValue.GetAccountDetails = GetAccountDetails1;
            SolneTec.EConnectService.GetAccountDetailsResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAccountDetails(inValue);
            return retVal.GetAccountDetailsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetAccountDetailsResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetAccountDetailsAsync(SolneTec.EConnectService.GetAccountDetailsRequest request) {
            return base.Channel.GetAccountDetailsAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetAccountDetailsResponse1> GetAccountDetailsAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetAccountDetails GetAccountDetails) {
            SolneTec.EConnectService.GetAccountDetailsRequest inValue = new SolneTec.EConnectService.GetAccountDetailsRequest();
            inValue.Authentication = Authentication;
            inValue.GetAccountDetails = GetAccountDetails;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAccountDetailsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetAccountPartiesResponse SolneTec.EConnectService.EConnectServiceSoap.GetAccountParties(SolneTec.EConnectService.GetAccountPartiesRequest request) {
            return base.Channel.GetAccountParties(request);
        }

        public SolneTec.EConnectService.GetAccountPartiesReponse GetAccountParties(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetAccountParties GetAccountParties1) {
            SolneTec.EConnectService.GetAccountPartiesRequest inValue = new SolneTec.EConnectService.GetAccountPartiesRequest();
            inValue.Authentication = Authentication;
            inValue.GetAccountParties = GetAccountParties1;
            SolneTec.EConnectService.GetAccountPartiesResponse retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAccountParties(inValue);
            return retVal.GetAccountPartiesReponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetAccountPartiesResponse> SolneTec.EConnectService.EConnectServiceSoap.GetAccountPartiesAsync(SolneTec.EConnectService.GetAccountPartiesRequest request) {
            return base.Channel.GetAccountPartiesAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetAccountPartiesResponse> GetAccountPartiesAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.GetAccountParties GetAccountParties) {
            SolneTec.EConnectService.GetAccountPartiesRequest inValue = new SolneTec.EConnectService.GetAccountPartiesRequest();
            inValue.Authentication = Authentication;
            inValue.GetAccountParties = GetAccountParties;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAccountPartiesAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.RequestAppIntegrationResponse1 SolneTec.EConnectService.EConnectServiceSoap.RequestAppIntegration(SolneTec.EConnectService.RequestAppIntegrationRequest request) {
            return base.Channel.RequestAppIntegration(request);
        }

        public SolneTec.EConnectService.RequestAppIntegrationResponse RequestAppIntegration(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.RequestAppIntegration RequestAppIntegration1) {
            SolneTec.EConnectService.RequestAppIntegrationRequest inValue = new SolneTec.EConnectService.RequestAppIntegrationRequest();
            inValue.Authentication = Authentication;
            inValue.RequestAppIntegration = RequestAppIntegration1;
            SolneTec.EConnectService.RequestAppIntegrationResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).RequestAppIntegration(inValue);
            return retVal.RequestAppIntegrationResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.RequestAppIntegrationResponse1> SolneTec.EConnectService.EConnectServiceSoap.RequestAppIntegrationAsync(SolneTec.EConnectService.RequestAppIntegrationRequest request) {
            return base.Channel.RequestAppIntegrationAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.RequestAppIntegrationResponse1> RequestAppIntegrationAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.RequestAppIntegration RequestAppIntegration) {
            SolneTec.EConnectService.RequestAppIntegrationRequest inValue = new SolneTec.EConnectService.RequestAppIntegrationRequest();
            inValue.Authentication = Authentication;
            inValue.RequestAppIntegration = RequestAppIntegration;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).RequestAppIntegrationAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.RequestAppIntegrationCredentialsResponse1 SolneTec.EConnectService.EConnectServiceSoap.RequestAppIntegrationCredentials(SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest request) {
            return base.Channel.RequestAppIntegrationCredentials(request);
        }

        public SolneTec.EConnectService.RequestAppIntegrationCredentialsResponse RequestAppIntegrationCredentials(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.RequestAppIntegrationCredentials RequestAppIntegrationCredentials1) {
            SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest inValue = new SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest();
            inValue.Authentication = Authentication;
            inValue.RequestAppIntegrationCredentials = RequestAppIntegrationCredentials1;
            SolneTec.EConnectService.RequestAppIntegrationCredentialsResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).RequestAppIntegrationCredentials(inValue);
            return retVal.RequestAppIntegrationCredentialsResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.RequestAppIntegrationCredentialsResponse1> SolneTec.EConnectService.EConnectServiceSoap.RequestAppIntegrationCredentialsAsync(SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest request) {
            return base.Channel.RequestAppIntegrationCredentialsAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.RequestAppIntegrationCredentialsResponse1> RequestAppIntegrationCredentialsAsync(SolneTec.EConnectService.Authentication Authentication, SolneTec.EConnectService.RequestAppIntegrationCredentials RequestAppIntegrationCredentials) {
            SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest inValue = new SolneTec.EConnectService.RequestAppIntegrationCredentialsRequest();
            inValue.Authentication = Authentication;
            inValue.RequestAppIntegrationCredentials = RequestAppIntegrationCredentials;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).RequestAppIntegrationCredentialsAsync(inValue);
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdResponse1 SolneTec.EConnectService.EConnectServiceSoap.GetAdvisedInvoiceRecipientId(SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest request) {
            return base.Channel.GetAdvisedInvoiceRecipientId(request);
        }

        public SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdResponse GetAdvisedInvoiceRecipientId(SolneTec.EConnectService.GetAdvisedInvoiceRecipientId GetAdvisedInvoiceRecipientId1) {
            SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest inValue = new SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest();
            inValue.GetAdvisedInvoiceRecipientId = GetAdvisedInvoiceRecipientId1;
            SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdResponse1 retVal = ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAdvisedInvoiceRecipientId(inValue);
            return retVal.GetAdvisedInvoiceRecipientIdResponse;
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        System.Threading.Tasks.Task<SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdResponse1> SolneTec.EConnectService.EConnectServiceSoap.GetAdvisedInvoiceRecipientIdAsync(SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest request) {
            return base.Channel.GetAdvisedInvoiceRecipientIdAsync(request);
        }

        public System.Threading.Tasks.Task<SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdResponse1> GetAdvisedInvoiceRecipientIdAsync(SolneTec.EConnectService.GetAdvisedInvoiceRecipientId GetAdvisedInvoiceRecipientId) {
            SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest inValue = new SolneTec.EConnectService.GetAdvisedInvoiceRecipientIdRequest();
            inValue.GetAdvisedInvoiceRecipientId = GetAdvisedInvoiceRecipientId;
            return ((SolneTec.EConnectService.EConnectServiceSoap)(this)).GetAdvisedInvoiceRecipientIdAsync(inValue);
        }
    }
}
