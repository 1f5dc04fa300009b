/*
 * Checks CSV parsing and lookup on small inline tables.
 */
using Xunit;

public class CsvTests
{
    [Fact]
    public void LoadsATableAndLooksItUp()
    {
        var csv = new CSV();
        // Two rows share id 1 and differ by SNum; <br> reads as a line break, and Get by id
        // returns the first row.
        csv.Load("url", "id,SNum,name\n1,1,a<br>b\n1,2,c\n2,1,d\n");

        Assert.Equal(3, csv.GetRowCount());
        Assert.Equal("a\nb", csv.Get("name", "1"));
        Assert.Equal("2", csv.GetId("name", "d"));
        // Indexes start at 0, so 2 is the third row.
        Assert.Equal("c", csv.GetByIndex("name", 2));
        Assert.True(csv.ContainsId("2"));
        // ToJson nests rows by id, then SNum.
        Assert.Equal("c", csv.ToJson().TryGet("1", "2", "name"));
        Assert.Equal("d", csv.ToJson("2")["name"]);
    }

    [Fact]
    public void KeepsTheLastRowWithoutAFinalLineBreak()
    {
        var csv = new CSV();
        // CRLF line ends and no trailing newline.
        csv.Load("url", "id,name\r\n1,a\r\n2,b");

        Assert.Equal(2, csv.GetRowCount());
        Assert.Equal("b", csv.Get("name", "2"));
    }
}
