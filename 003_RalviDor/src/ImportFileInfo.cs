namespace ValreRia.Import
{
    /// <summary>
    /// Details of one file of the import list (ImportFileList.ImportOneFileInfo). Written for the
    /// import view; the files use the type only as the value of that property, no member of it.
    /// </summary>
    public class ImportFileInfo
    {
    }
}
