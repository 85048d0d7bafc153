/*
 * Holds the documentation wizard's choices: a template path, a template save name and an
 * external-document flag, which start as empty strings and false. CleanUp does not touch these
 * values and only closes the document held by the shared TemplateHelper.
 */
namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard
{
    public class Preferences
    {
        string fullTemplatePath = string.Empty;
        string templateSavename = string.Empty;
        bool externalDocument = false;

        public string FullTemplatePath
        {
            get
            {
                return fullTemplatePath;
            }
            set
            {
                fullTemplatePath = value;
            }
        }
        public bool ExternalDocument
        {
            get
            {
                return externalDocument;
            }
            set
            {
                externalDocument = value;
            }
        }
        public string TemplateSavename
        {
            get
            {
                return templateSavename;
            }
            set
            {
                templateSavename = value;
            }
        }

        /// <summary>
        /// This acts on the TemplateHelper singleton, so it closes the document for every caller
        /// that uses that instance.
        /// </summary>
        public void CleanUp()
        {
            TemplateHelper.Instance.CloseDocument();
        }
    }
}
