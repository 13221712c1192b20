/*
 * Holds a clinical document that is created on demand: the first read of ClinicalDocument builds
 * an empty document with a component container, and subclasses can override CreateEmptyDocument to
 * change that starting shape.
 */
using Surescripts.CdaR2;

namespace FrameworkBO.Util.ClincalDocument.Builder
{
    internal abstract class ClinicalDocumentBuilderBase
    {
        public POCD_MT000040ClinicalDocument ClinicalDocument
        {
            get
            {
                if (this.clinicalDocument == null)
                {
                    this.CreateEmptyDocument();
                }
                return this.clinicalDocument;
            }
        }

        public virtual void CreateEmptyDocument()
        {
            this.clinicalDocument = new POCD_MT000040ClinicalDocument();
            this.clinicalDocument.component = new POCD_MT000040Component2();
        }

        private POCD_MT000040ClinicalDocument clinicalDocument;
    }
}
