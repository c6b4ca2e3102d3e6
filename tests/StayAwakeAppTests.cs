using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Xunit;

public class StayAwakeAppTests
{
    private const string Presentation = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

    /// <summary>
    /// Main builds the window from the Xaml string and casts what FindName returns for each of
    /// these names; a name that is missing, doubled or on another element type only fails at
    /// start-up, so the built exe's Xaml is checked against the same names and types here.
    /// </summary>
    [Fact]
    public void XamlHasEveryNamedElementThatMainCasts()
    {
        var exe = Path.Combine(Path.GetDirectoryName(typeof(StayAwakeAppTests).Assembly.Location), "StayAwakeApp.exe");
        var xaml = (string)Assembly.LoadFrom(exe).GetType("StayAwakeApp")
            .GetField("Xaml", BindingFlags.NonPublic | BindingFlags.Static).GetRawConstantValue();
        var doc = new XmlDocument();
        doc.LoadXml(xaml);
        Assert.Equal("Window", doc.DocumentElement.LocalName);
        Assert.Equal(Presentation, doc.DocumentElement.NamespaceURI);

        var ns = new XmlNamespaceManager(doc.NameTable);
        ns.AddNamespace("x", "http://schemas.microsoft.com/winfx/2006/xaml");
        var expected = new[,]
        {
            { "TitleBar", "Grid" }, { "MinBtn", "Border" }, { "CloseBtn", "Border" }, { "PowerBtn", "Grid" },
            { "Ring", "Ellipse" }, { "Core", "Ellipse" }, { "CoreGlow", "DropShadowEffect" }, { "Glyph", "Path" },
            { "StatusText", "TextBlock" }, { "SubText", "TextBlock" }, { "BtnScale", "ScaleTransform" },
        };
        for (int i = 0; i < expected.GetLength(0); i++)
        {
            var named = doc.SelectNodes("//*[@x:Name='" + expected[i, 0] + "']", ns);
            var element = (XmlElement)Assert.Single(named.Cast<XmlNode>());
            Assert.Equal(expected[i, 1], element.LocalName);
            Assert.Equal(Presentation, element.NamespaceURI);
        }
    }
}
