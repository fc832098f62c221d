/// <summary>
/// Interface whose implementers refresh, return a CSV name and export two strings.
/// </summary>
public interface ICsvDBExport
{
    void Refresh();
    string GetCsvName();
    void Export(string _name, string tex);
}
