/*
 * Tests GridPanelLayout, a rows-by-columns grid, through the TypeConverter XAML uses, through its
 * cell rectangles and through its equality operators.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Wellevia.Windows.Controls;
using Xunit;

public class GridPanelLayoutTests
{
    // XAML reaches GridPanelLayout through its TypeConverter attribute.
    static readonly TypeConverter Converter = TypeDescriptor.GetConverter(typeof(GridPanelLayout));

    [Fact]
    public void XamlTextConvertsBothWays()
    {
        Assert.True(Converter.CanConvertFrom(typeof(string)));
        var layout = (GridPanelLayout)Converter.ConvertFrom("2,3");
        Assert.Equal(2, layout.Rows);
        Assert.Equal(3, layout.Columns);
        Assert.Equal(6, layout.Cells);
        var text = Converter.ConvertTo(layout, typeof(string));
        // Output has a space after the comma, and that text still parses to an equal layout.
        Assert.Equal("2, 3", text);
        Assert.True(layout == (GridPanelLayout)Converter.ConvertFrom(text));
    }

    [Fact]
    public void TextWithoutCommaGivesDefault()
    {
        // Assert.Same expects the shared Default instance itself, not an equal copy.
        Assert.Same(GridPanelLayout.Default, Converter.ConvertFrom("4"));
    }

    [Theory]
    [InlineData("0,2", typeof(ArgumentException))]
    [InlineData("2,0", typeof(ArgumentException))]
    [InlineData("1,2,3", typeof(FormatException))]
    public void BadTextThrows(string text, Type exception)
    {
        // Zero rows or columns throw ArgumentException; three parts throw FormatException.
        Assert.Throws(exception, () => Converter.ConvertFrom(text));
    }

    [Fact]
    public void CellRectsAreRowMajorInUnitSquare()
    {
        var rects = new GridPanelLayout(2, 3).CellRects;
        Assert.Equal(6, rects.Length);
        // Row-major index 4 in a 2x3 grid is row 1, column 1: x 1/3, y 0.5, size 1/3 by 0.5.
        Assert.Equal(new Rect(1.0 / 3, 0.5, 1.0 / 3, 0.5), rects[4]);
    }

    [Fact]
    public void EqualityComparesRowsAndColumns()
    {
        Assert.True(new GridPanelLayout(2, 3) == new GridPanelLayout(2, 3));
        Assert.True(new GridPanelLayout(2, 3) != new GridPanelLayout(3, 2));
        // Both operators must accept null on either side.
        Assert.True(new GridPanelLayout() != null);
        Assert.True((GridPanelLayout)null == null);
    }
}
