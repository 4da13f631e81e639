/*
 * Exercises the visualisation model in four ways. A part carrying nested view containers, views,
 * cameras, lights, clipping planes and display options is round-tripped and compared field by
 * field. Views read from a folder are looked up by ID through the project. Colour validation is
 * checked with part checking on and off. The colour helpers are tested converting between hex
 * strings, byte arrays, alpha and transparency.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.Visualisation;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class VisualisationTests
    {
        [Fact]
        public void ViewsCamerasLightsPlanesAndOptionsAreReadBackAsWritten()
        {
            CpiObjects part = TestModels.Part("v", new DateTime(2024, 1, 1), TestModels.Cube("o1", 0, 0, 0, 1));
            View view = new View("v1", "Front", true, "front.png");
            view.Camera = new Camera(0.1, 500, 1.5, "orthographic", 45) { Eye = new Vertex(1, 2, 3), LookAt = new Vertex(0, 0, 0), Up = new Vertex(0, 0, 1) };
            view.AddLight(new Light(1, "sun", false) { Diff = new Color(255, 128, 0, 0.5f), Spot = new Spot(new Vertex(1, 1, 1), new Vertex(0, 0, -1), 30), Dir = new Directional(new Vertex(0, 0, -1)) });
            view.AddPlane(new ClpPlane(new Vertex(0, 0, 1), 2.5, true));
            view.BgColor = new Color(10, 20, 30, 1f);
            // the views of a view container are an explicit interface member
            ViewContainer views = new ViewContainer("vc1", "Views");
            ((IViewContainer)views).AddView(view);
            views.AddViewContainer(new ViewContainer("vc2", "Details"));
            // The cast to CpiObjectSection is needed to reach AddViewContainer and the
            // VisualisationOptions setter used below.
            CpiObjectSection objects = (CpiObjectSection)part.ObjectSection;
            objects.AddViewContainer(views);
            objects.VisualisationOptions = new VisualisationOptions { ShowAxis = false, Shadow = true, WindowColor = new WindowColor { RgbTop = new Color(1, 2, 3, 1f) } };

            // The two texts returned here must be identical before the read-back objects are
            // inspected.
            CpiObjects back = TestModels.RoundTrip(part, out string written, out string rewritten);

            Assert.Equal(written, rewritten);
            IViewContainer container = back.ObjectSection.ViewContainers.Single();
            // The nested container must come back as the single child of the outer one and keep
            // its ID.
            Assert.Equal("vc2", ((ViewContainer)((ViewContainer)container).ViewContainers.Single()).ID);
            View read = (View)container.Views.Single();
            Assert.True(read.Current);
            Camera camera = (Camera)read.Camera;
            Assert.Equal(new[] { 1.0, 2, 3 }, new[] { camera.Eye.X, camera.Eye.Y, camera.Eye.Z });
            Assert.Equal("orthographic", camera.ProjType);
            Assert.Equal(500, camera.FarPlane);
            Light light = (Light)read.Lights.Single();
            // Alpha is a float while the colour channels are bytes, so 0.5f and 128 check both
            // kinds of value.
            Assert.Equal(0.5f, light.Diff.A);
            Assert.Equal(128, light.Diff.G);
            Assert.Equal(30, ((Spot)light.Spot).Cutoff);
            Assert.Equal(-1, ((Directional)light.Dir).Dir.Z);
            ClpPlane plane = (ClpPlane)read.Planes.Single();
            Assert.True(plane.Off);
            // Both the plane's distance of 2.5 and its normal's Z of 1 must survive the round
            // trip, and Off must stay true.
            Assert.Equal(new[] { 2.5, 1 }, new[] { plane.D, plane.N.Z });
            Assert.Equal(30, read.BgColor.B);
            VisualisationOptions options = (VisualisationOptions)back.ObjectSection.VisualisationOptions;
            Assert.False(options.ShowAxis);
            Assert.True(options.Shadow);
            Assert.Equal(3, ((WindowColor)options.WindowColor).RgbTop.B);
        }

        [Fact]
        public void ViewsReadWithAPartAreRegistered()
        {
            CpiObjects part = TestModels.Part("v", new DateTime(2024, 1, 1), TestModels.Cube("o1", 0, 0, 0, 1));
            ViewContainer views = new ViewContainer("vc-1", "Views");
            ((IViewContainer)views).AddView(new View("v-front", "Front", true, "front.png"));
            ((IViewContainer)views).AddView(new View("v-top", "Top", false, "top.png"));
            ViewContainer details = new ViewContainer("vc-2", "Details");
            ((IViewContainer)details).AddView(new View("v-detail", "Detail", false, "detail.png"));
            views.AddViewContainer(details);
            ((CpiObjectSection)part.ObjectSection).AddViewContainer(views);
            // This test goes through a file in a folder and a Project rather than a direct round
            // trip, so the lookups cover what reading a folder registers.
            string folder = TestModels.NewFolder();
            TestModels.Write(part, folder, "views.cpixml");

            Project project = TestModels.ReadFolder(folder, out _);
            // Every ID must be found, including the nested container vc-2 and its view. The
            // null-conditional turns a missing object into null, so the assertion fails instead of
            // throwing.
            foreach (string id in new[] { "vc-1", "v-front", "v-top", "vc-2", "v-detail" })
            {
                Assert.Equal(id, project.FindVisualisationObject(id)?.ID);
            }
        }

        [Fact]
        public void ColourOutOfRangeMakesTheViewInvalidWhenItsPartsAreChecked()
        {
            View view = new View("v1", "Front");
            view.AddLight(new Light(1, "sun", false) { Diff = new Color(0, 0, 0, 1.5f) });
            view.AddPlane(new ClpPlane());
            using (MemoryStream stream = new MemoryStream())
            {
                // With the first context argument true, the light's alpha of 1.5 and the
                // default-constructed clipping plane both make the view invalid. The log names A
                // with its value, and N.
                Assert.False(view.IsValid(new ValidationContext(true, new DefaultValidationLogging(stream))));
                string log = Encoding.UTF8.GetString(stream.ToArray());
                Assert.Contains("Property 'A' with value '1.5'", log);
                Assert.Contains("Property 'N'", log);
            }
            // With false and no logger the same view passes, so these faults are only reported
            // when that flag is set.
            Assert.True(view.IsValid(new ValidationContext(false, null)));
            // An alpha just above 1, such as 1.000001, is still accepted, and a null logger is
            // allowed here.
            Assert.True(new Color(0, 0, 0, 1.000001f).IsValid(new ValidationContext(true, null)));
        }

        [Fact]
        public void ColoursConvertToAndFromHexAndTransparency()
        {
            // ToHexCode writes upper-case RRGGBB. Given an alpha, it puts it first as AARRGGBB, so
            // 128 becomes the leading 80.
            Assert.Equal("0AFF00", Color.ToHexCode(10, 255, 0));
            Assert.Equal("80FF0000", Color.ToHexCode(255, 0, 0, 128));
            // HexToColor returns R, G, B, A, reading a leading alpha from eight digits and
            // defaulting it to 255 for six. Case does not matter, non-hex digits throw
            // FormatException, and a two-digit string throws ArgumentOutOfRangeException.
            Assert.Equal(new byte[] { 255, 0, 0, 128 }, Color.HexToColor("80FF0000"));
            Assert.Equal(new byte[] { 10, 255, 0, 255 }, Color.HexToColor("0aff00"));
            Assert.Throws<FormatException>(() => Color.HexToColor("GG0000"));
            Assert.Throws<ArgumentOutOfRangeException>(() => Color.HexToColor("FF"));

            // Transparency is the inverse of alpha on a 0 to 1 scale: 255 gives 0 and 0 gives 1.
            // ToAlpha(51) gives 51/255 = 0.2.
            Assert.Equal(0f, Color.ToTransparency(255));
            Assert.Equal(1f, Color.ToTransparency(0));
            Assert.Equal(0.2f, Color.ToAlpha(51));

            // Random colours are six lower-case hex digits with no alpha.
            Assert.Matches("^[0-9a-f]{6}$", Color.GetRandomColour());
        }
    }
}
