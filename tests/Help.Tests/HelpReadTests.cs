using System.IO;
using time.track;
using Xunit;

public class HelpReadTests
{
    [Fact]
    public void ElementFillsBothTextsAndAnAbsentAttributeStaysNull()
    {
        // One temp file serves both cases. Each Read runs before the next write, so each cast sees
        // only the element just written.
        string path = Path.GetTempFileName();
        File.WriteAllText(path, "<HelpXMLRepEmployeesSchedules pt=\"Horários\" en=\"Schedules\" />");
        var both = (HelpXMLRepEmployeesSchedules)time.track.example.Program.Read(path);
        File.WriteAllText(path, "<HelpXMLCostCentersEdit en=\"Cost centers\" />");
        var onlyEn = (HelpXMLCostCentersEdit)time.track.example.Program.Read(path);

        Assert.Equal(("Horários", "Schedules"), (both.pt, both.en));
        Assert.Null(onlyEn.pt);
        Assert.Equal("Cost centers", onlyEn.en);
    }
}
