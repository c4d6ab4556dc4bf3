using System.Windows;
using Wellevia.Windows;
using Xunit;

public class CustomizationTests
{
    // Mono's property system does not raise change callbacks, so the test raises the one that WPF
    // would after SetTextFormat.
    [Fact]
    public void TextFormatBeforeTextLeavesTheElementAsItIs()
    {
        var element = new DependencyObject();
        Customization.SetTextFormat(element, "{0}:");
        Customization.TextFormatProperty.DefaultMetadata.PropertyChangedCallback(element,
            new DependencyPropertyChangedEventArgs(Customization.TextFormatProperty, null, "{0}:"));
        Assert.Null(Customization.GetText(element));
    }
}
