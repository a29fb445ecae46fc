using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Execution;
using Localization;
using UnityEngine;
using Xunit;

namespace ElvoLia.Tests
{
    public partial class RenderingRulesTests
    {
        [Fact]
        public void ObjectBoundsTakeTheMeshOverALargerColliderAndKeepChildrenInLocalSpace()
        {
            var cube = GameObject.CreatePrimitive(PrimitiveType.Cube);
            cube.transform.position = new Vector3(5f, 0f, 0f);
            cube.GetComponent<BoxCollider>().size = new Vector3(3f, 3f, 3f);

            Assert.True(GeometryUtil.GetObjectBounds(cube, out Bounds withMesh));
            AssertVector(Vector3.one, withMesh.size);
            cube.GetComponent<MeshRenderer>().enabled = false;
            Assert.True(GeometryUtil.GetObjectBounds(cube, out Bounds withCollider));
            AssertVector(new Vector3(3f, 3f, 3f), withCollider.size);

            var root = new GameObject("root");
            root.transform.rotation = Quaternion.Euler(0f, 45f, 0f);
            var child = GameObject.CreatePrimitive(PrimitiveType.Cube);
            child.transform.SetParent(root.transform, false);
            child.transform.localPosition = new Vector3(2f, 0f, 0f);
            child.transform.localScale = new Vector3(2f, 1f, 1f);

            Assert.True(GeometryUtil.GetChildrenLocalBounds(root, out Bounds local));
            AssertVector(new Vector3(1f, -0.5f, -0.5f), local.min);
            AssertVector(new Vector3(3f, 0.5f, 0.5f), local.max);
            Object.DestroyImmediate(cube);
            Object.DestroyImmediate(root);
        }

        [Fact]
        public async Task LoadedTexturesKeepTheImageRowsAndThePlaceholderIsDarkGrey()
        {
            var loader = new TextureLoader();
            Texture2D placeholder = await loader.LoadTextureAsync(StringTable.Zf());
            Assert.Equal(256, placeholder.width);
            Color corner = placeholder.GetPixel(0, 255);
            Assert.Equal(0.2f, corner.r, 3);
            Assert.Equal(0.7f, corner.a, 3);

            var image = new Texture2D(3, 2, TextureFormat.RGBA32, false);
            image.SetPixels32(new[]
            {
                new Color32(255, 0, 0, 255), new Color32(0, 255, 0, 255), new Color32(0, 0, 255, 255),
                new Color32(10, 20, 30, 255), new Color32(40, 50, 60, 255), new Color32(70, 80, 90, 128)
            });
            byte[] png = image.EncodeToPNG();

            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task serve = Task.Run(async () =>
            {
                HttpListenerContext context = await listener.GetContextAsync();
                await context.Response.OutputStream.WriteAsync(png);
                context.Response.Close();
            });

            Texture2D loaded = await loader.LoadTextureAsync($"http://127.0.0.1:{port}/image.png");
            await serve;

            Assert.Equal(3, loaded.width);
            Assert.Equal(2, loaded.height);
            Assert.Equal(image.GetPixels32(), loaded.GetPixels32());
        }
    }
}
