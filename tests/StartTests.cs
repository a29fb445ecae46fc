using System;
using System.IO;
using Example;
using UnityEngine.SceneManagement;
using Xunit;

namespace ElvoLia.Tests
{
    /// <summary>
    /// The start as the example runs it: the editor on a copy of example/Project, the scene built,
    /// the window opened by its menu item.
    /// </summary>
    [Collection("Unity editor")]
    public class StartTests
    {
        [Fact]
        public void TheStartOpensTheWindowThroughItsMenuItemOverTheBuiltScene()
        {
            string project = Path.Combine(Path.GetTempPath(), "elvolia-start-" + Guid.NewGuid().ToString("N"));
            CopyFolder(Path.Combine(Host.RepositoryFolder(), "example", "Project"), project);

            var host = new Host();
            host.Start(project);

            Assert.Equal("ElvoLiaEditor", host.Window.GetType().Name);
            Assert.NotNull(host.Window.rootVisualElement);
            Assert.Contains(SceneManager.GetActiveScene().GetRootGameObjects(), root => root.name == "Cube");
        }

        private static void CopyFolder(string from, string to)
        {
            Directory.CreateDirectory(to);
            foreach (string file in Directory.GetFiles(from))
                File.Copy(file, Path.Combine(to, Path.GetFileName(file)));
            foreach (string folder in Directory.GetDirectories(from))
                CopyFolder(folder, Path.Combine(to, Path.GetFileName(folder)));
        }
    }
}
