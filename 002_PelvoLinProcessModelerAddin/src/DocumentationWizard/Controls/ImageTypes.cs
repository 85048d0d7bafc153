namespace PelvoLin.ProcessModeler.Addin.DocumentationWizard.Controls
{
    /// <summary>
    /// Indices of the template tree's icons, in the order of TemplatesControl's smallImageList.
    /// </summary>
    public enum ImageTypes
    {
        Folder = 0,
        ConvertedTemplate = 1,
        SavedTemplate = 2,
        RootFolder = 3
    }
}
