/*
 * Lists every key in the NdtView.g.resources stream embedded in the assembly that holds
 * ImageContainer, and checks that the compiled main window page is among them.
 */
using System.Collections;
using System.Collections.Generic;
using System.Resources;
using Wellevia.NdtView;
using Xunit;

namespace NdtView.Tests {
    public class AppResourcesTests {
        // App.xaml's StartupUri, MainWindow.xaml, resolves to mainwindow.baml at the resources' root.
        [Fact]
        public void StartupUriPageIsAtTheRoot() {
            var names = new List<string>();
            using (var reader = new ResourceReader(typeof(ImageContainer).Assembly.GetManifestResourceStream("NdtView.g.resources"))) {
                // Each key is a resource path, compared exactly, so the page must be stored
                // lowercase and in no folder.
                foreach (DictionaryEntry entry in reader) names.Add((string)entry.Key);
            }
            Assert.Contains("mainwindow.baml", names);
        }
    }
}
