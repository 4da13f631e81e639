/*
 * Tests for clash data: contact and intersection lists with symmetric or ordered pairs, and a
 * clash report that is written to its own part and read back through ClashDetectionCoreModel. The
 * reader must turn the report's IDs into the objects and sets of the other parts. The report is
 * then written as a single part without copies of those records, and read again. ClashRun pair
 * lookup, duplicate rejection and Reset depend on the calculation state.
 */
using System;
using System.IO;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Model.ClashDetection;
using QuariNex.Components.Model.CPI;
using QuariNex.Components.Model.Geometry3D;
using QuariNex.Components.Model.Topology;
using QuariNex.Components.Util;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class ClashTests
    {
        [Fact]
        public void ContactsAndIntersectionsAreFoundInEitherOrderAndRemovedByObject()
        {
            ContactList contacts = new ContactList();
            contacts.AddContact(new Contact("b", "a"));
            contacts.AddContact(new Contact("a", "b"));
            contacts.AddContact(new Contact("a", "c"));
            contacts.AddContact(new Contact("d", "b"));
            // Four adds give three contacts, because ("b","a") and ("a","b") count as one pair.
            Assert.Equal(3, contacts.ContactsCount);
            IContact ab = contacts.FindContact("a", "b");
            Assert.Same(ab, contacts.FindContact("b", "a"));
            Assert.Equal(new[] { "a", "b" }, new[] { ab.IDLeft, ab.IDRight });
            // A stored contact lists the smaller ID on the left: ("d","b") comes back as "bd", and
            // the first add ("b","a") as "ab".
            Assert.Equal(new[] { "ab", "ac", "bd" }, contacts.Contacts.Select(c => c.IDLeft + c.IDRight));
            contacts.RemoveContacts("b");
            // Removing by "b" drops every contact that holds b on either side (ab and bd), so only
            // ac is left.
            Assert.Equal(new[] { "ac" }, contacts.Contacts.Select(c => c.IDLeft + c.IDRight));

            // an unsymmetric list keeps the order it was given
            IntersectionList intersections = new IntersectionList(0.001, EUnit.m, false);
            intersections.AddIntersection(new Intersection("b", "a"));
            intersections.AddIntersection(new Intersection("a", "b"));
            // With the third argument false the list is unsymmetric, so both orders are kept as
            // separate entries.
            Assert.Equal(2, intersections.IntersectionsCount);
            Assert.Equal("b", intersections.FindIntersection("b", "a").IDLeft);
            intersections.RemoveIntersections("a");
            // Both entries contain "a", so removing by "a" empties the list.
            Assert.Equal(0, intersections.IntersectionsCount);
        }

        /// <summary>Two-part folder plus "clashes.cpixml": a report whose clash points at wall-1/slab-1 and whose stack uses set-walls/set-slabs.</summary>
        private static string ClashFolder()
        {
            string folder = TestModels.TwoPartFolder();
            CpiObjects part = new CpiObjects();
            ClashReport report = new ClashReport("report-1", "Report");
            ClashRun run = new ClashRun("run-1", "Walls against slabs");
            ((ClashStack)run.Stack).AddLeftID("set-walls");
            ((ClashStack)run.Stack).AddRightID("set-slabs");
            Clash clash = new Clash("clash-1", "Clash 1") { IDLeft = "wall-1", IDRight = "slab-1", Key = "K1" };
            clash.AddLine(new Line(new Vertex(0, 0, 10), new Vertex(10, 0, 10)));
            run.AddClash(clash);
            report.AddRun(run);
            ClashGroup group = new ClashGroup("group-1", "Group") { ClashSet = new ObjectSet("group-set", "Group set") };
            // The group's set is registered in the part's set section and referred to by SetRefID,
            // so the reader can link group, set and clash.
            group.SetRefID("group-set");
            group.AddClash(clash);
            part.ClashSection.SetSection.AddSet(group.ClashSet);
            report.AddClashGroup(group);
            part.ClashSection.AddClashReport(report);
            TestModels.Write(part, folder, "clashes.cpixml");
            return folder;
        }

        /// <summary>Reads the folder as a host with a clash core model does and checks the report read.</summary>
        private static ClashDetectionCoreModel ReadAndCheckClashes(string folder, out Project project)
        {
            project = new Project("tests");
            project.UseMergedModel = true;
            ClashDetectionCoreModel clashes = new ClashDetectionCoreModel();
            // The core model is added before ReadProjectFromXml and SetUpCoreModels are called, in
            // that order.
            project.AddCpiCoreModel(clashes);
            project.ReadProjectFromXml(folder, null, new CpiXmlReader(new CpiModelFactory()));
            project.SetUpCoreModels(folder);

            ClashReport read = (ClashReport)clashes.CurrentClashReportModelPart.ClashSection.ClashReports.Single();
            ClashRun readRun = (ClashRun)read.ClashRuns.Single();
            // The clash is looked up with the IDs in reverse order, so this also checks lookup in
            // either order.
            Clash readClash = readRun.GetClash("slab-1", "wall-1");
            // Assert.Same proves that the IDs resolved to the project's own object instances, not
            // to copies.
            Assert.Same(project.FindObject("wall-1"), readClash.LeftObject);
            Assert.Same(project.FindObject("slab-1"), readClash.RightObject);
            Assert.Equal("K1", readClash.Key);
            Assert.Single(readClash.Lines);
            Assert.Equal(new[] { "set-walls" }, ((ClashStack)readRun.Stack).LeftSets.Select(s => s.ID));
            Assert.Equal(new[] { "set-slabs" }, ((ClashStack)readRun.Stack).RightSets.Select(s => s.ID));
            ClashGroup readGroup = read.ClashGroupList.Single();
            // The link runs both ways: the group's set finds the clash, and the clash points back
            // at its group.
            Assert.Same(readClash, readGroup.ClashSet.FindElement("clash-1"));
            Assert.Same(readGroup, readClash.Group);
            return clashes;
        }

        [Fact]
        public void ClashReportIsReadWithItsRunsGroupsAndResolvedObjects()
        {
            ReadAndCheckClashes(ClashFolder(), out Project project);
        }

        [Fact]
        public void ClashPartWrittenBackKeepsOtherPartsRecordsByReference()
        {
            string folder = ClashFolder();
            ClashDetectionCoreModel clashes = ReadAndCheckClashes(folder, out Project project);
            string file = Path.Combine(folder, "clashes.cpixml");
            // The part overwrites clashes.cpixml in place.
            project.WriteSingleCpiXml(new CpiXmlWriter(), clashes.CurrentClashReportModelPart, file, false);

            string written = File.ReadAllText(file);
            // The absent id attributes show that wall-1 and set-slabs were written as references,
            // not as records; the second read proves that those references still resolve.
            Assert.DoesNotContain(" id=\"wall-1\"", written);
            Assert.DoesNotContain(" id=\"set-slabs\"", written);
            ReadAndCheckClashes(folder, out project);
        }

        [Fact]
        public void ClashRunFindsAPairInEitherOrderAndResetsOnlyWhenIdle()
        {
            ClashRun run = new ClashRun("run-1", "Run");
            run.AddClash(new Clash("c1", "C1") { IDLeft = "a", IDRight = "b" });
            Assert.NotNull(run.GetClash("b", "a"));
            Assert.Null(run.GetClash("a", "c"));
            // A second clash for the same pair throws even though its own ID differs.
            Assert.Throws<ArgumentException>(() => run.AddClash(new Clash("c2", "C2") { IDLeft = "a", IDRight = "b" }));

            run.CalculationState = CalculationState.Running;
            run.CreatedBy = "me";
            // Reset leaves CreatedBy unchanged while the run is Running; after NotCalculated,
            // Reset clears it to the empty string.
            run.Reset();
            Assert.Equal("me", run.CreatedBy);
            run.CalculationState = CalculationState.NotCalculated;
            run.Reset();
            Assert.Equal(string.Empty, run.CreatedBy);
        }
    }
}
