using System.Windows.Forms;
using Xunit;

public class SmokeTests
{
    [Fact]
    public void FormBuilds()
    {
        var F = new NamespaceSearchDialog.TNamespaceSearchDialog();
        Assert.NotNull(F);
    }
}
