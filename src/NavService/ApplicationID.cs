// SOAP client of the NAV codeunit web service ApplicationID, in the form of a generated proxy.
namespace NavService.AppliesToId_CodeUnit {
    using System.Web.Services;
    using System.Web.Services.Description;
    using System.Web.Services.Protocols;
    
    
    [WebServiceBinding(Name="ApplicationID_Binding", Namespace="urn:microsoft-dynamics-schemas/codeunit/ApplicationID")]
    public partial class ApplicationID : SoapHttpClientProtocol {
        
        /// <summary>
        /// The wrapped literal style sends the five parameters as elements named after them inside
        /// one CustomerSetApplicationID request element; the method returns nothing, so failure
        /// shows only as a SOAP fault, which Invoke throws as a SoapException.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/codeunit/ApplicationID:CustomerSetApplicationID", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/ApplicationID", ResponseElementName="CustomerSetApplicationID_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/ApplicationID", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CustomerSetApplicationID(string journalTemplateName, string journalBatchName, int journalLineNo, int ledgerEntryNo, decimal amountToApply) {
            // Invoke maps these values to the method's parameters by position, so their order must
            // match the signature.
            this.Invoke("CustomerSetApplicationID", new object[] {
                        journalTemplateName,
                        journalBatchName,
                        journalLineNo,
                        ledgerEntryNo,
                        amountToApply});
        }
        
        /// <summary>
        /// Same pattern with the three journal line arguments; the parameter names become the
        /// element names the service receives.
        /// </summary>
        [SoapDocumentMethod("urn:microsoft-dynamics-schemas/codeunit/ApplicationID:CallApplyLedgerEntry", RequestNamespace="urn:microsoft-dynamics-schemas/codeunit/ApplicationID", ResponseElementName="CallApplyLedgerEntry_Result", ResponseNamespace="urn:microsoft-dynamics-schemas/codeunit/ApplicationID", Use=SoapBindingUse.Literal, ParameterStyle=SoapParameterStyle.Wrapped)]
        public void CallApplyLedgerEntry(string journalTemplateName, string journalBatchName, int journalLineNo) {
            this.Invoke("CallApplyLedgerEntry", new object[] {
                        journalTemplateName,
                        journalBatchName,
                        journalLineNo});
        }
    }
}
