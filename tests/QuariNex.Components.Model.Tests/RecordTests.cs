/*
 * These tests round-trip the records that sit beside the geometry. A part gets a message group, a
 * schedule of nested activities, currencies, an activity-to-QTO link, a WBS with categories and
 * positions, QTO items, data and formulas, and performance factor groups; TestModels.RoundTrip
 * writes it and reads it back through a project. Writing the part read back must give the same
 * text again, and reference fields such as a message's level and set must point at the instances
 * read elsewhere in the same part. A second test checks Formula's result list on its own.
 */
using System;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.Model.Currency;
using QuariNex.Components.Model.Geometry2D;
using QuariNex.Components.Model.Logging;
using QuariNex.Components.Model.MPM;
using QuariNex.Components.Model.PerformanceFactorSection;
using QuariNex.Components.Model.QTO;
using QuariNex.Components.Model.Sim4DSection;
using QuariNex.Components.Model.WbsSection;
using QuariNex.Components.Util;
using Xunit;

namespace QuariNex.Components.Model.Tests
{
    public class RecordTests
    {
        /// <summary>A part holding a record of every kind of the activity, WBS, fit and message sections.</summary>
        private static CpiObjects PartWithRecords()
        {
            // TestModels.Part with tag "r" yields containers rc-r and c-r and the set set-r
            // holding o1; the code below reaches them by those IDs.
            CpiObjects part = TestModels.Part("r", new DateTime(2024, 1, 1), TestModels.Cube("o1", 0, 0, 0, 1));
            ((Model.CPI.Container)part.ObjectSection.RootContainers.Single().Containers.Single()).AddObject2D(new Object2D("p1", "Plan", EUnit.m));
            Level level = new Level("l1", "Error");
            LevelDef levelDef = new LevelDef();
            // The level goes into a LevelDef that is stored in the object section, so RefLevel can
            // be resolved back to that same instance.
            levelDef.AddLevel(level);
            MsgInfo info = new MsgInfo { Module = "clash", Type = (EMsgInfoType)1, RefLevel = level, TimeStamp = new DateTime(2024, 3, 4, 5, 6, 7) };
            info.AddMsgTxt(new MsgTxt("two walls clash"));
            // RefSet points at the set-r instance of this part, which the test later expects to
            // get back by identity.
            info.AddMsgSet(new MsgSet { RefSet = part.ObjectSection.SetSection.FindSet("set-r") });
            MsgGrp grp = new MsgGrp("g1", "Checks");
            // A message of the same module but default type comes before info, so the lookups in
            // the test must tell the two apart by type.
            grp.AddMsgInfo(new MsgInfo { Module = "clash" });
            grp.AddMsgInfo(info);
            CpiObjectSection objects = (CpiObjectSection)part.ObjectSection;
            objects.LevelDef = levelDef;
            objects.AddMsgGrp(grp);

            // a schedule has a Ref member of its own, which must not be taken for a reference
            Timeschedule schedule = new Timeschedule("s1", "Plan") { Ref = "r-7", Duration = 10, Desc = "shell" };
            // A Duration of 960 is expected back as DurationAsDays 2.
            Activity dig = new Activity("a1", "Dig", "1.1") { Start = new DateTime(2024, 1, 2), Duration = 960 };
            Activity pour = new Activity("a2", "Pour", "1.2");
            pour.AddSubActivity(new Activity("a3", "Cure", "1.2.1"));
            // The nesting is a1 > a2 > a3, with a4 beside a1, so the schedule holds four
            // activities while Activities[0] is a1.
            dig.AddSubActivity(pour);
            schedule.AddActivity(dig);
            schedule.AddActivity(new Activity("a4", "Clean", "2"));
            CpiActivitySection activities = (CpiActivitySection)part.ActivitySection;
            activities.AddSchedule(schedule);
            activities.AddCurrency(new Currency.Currency(1.1) { Name = "USD", FracDigits = 2 });
            activities.BaseCurrency = new BaseCurrency("Euro", 2) { Name = "EUR" };
            // The link names activity a1 and "vt1" by ID and refers to set-r by ID through a
            // SetRef.
            Act2Qto link = new Act2Qto("a1", "vt1");
            link.AddSetRef(new SetRef("set-r"));
            activities.AddAct2Qto(link);

            Category category = new Category("c1", "Shell", "01");
            category.AddPosition(new Position("p1", "Wall", "01.001"));
            category.AddCategory(new Category("c2", "Roof", "02"));
            Wbs wbs = new Wbs("w1", "WBS");
            wbs.AddCategory(category);
            Item item = new Item("i1", "k", "mk", "Concrete", "C30/37");
            item.AddItem(new Item("i2", "Formwork"));
            CpiWbsSection wbsSection = (CpiWbsSection)part.WbsSection;
            wbsSection.AddWbs(wbs);
            wbsSection.AddQtoItem(item);
            // The instance points at item i1, object o1 and position p1 by ID only.
            wbsSection.AddQtoInstance(new QtoInstance("q1", "Q") { ItemID = "i1", ObjID = "o1", PosID = "p1", Value = 2.5, Unit = "m3" });
            ItemData data = new ItemData("i1", "Concrete");
            Formula formula = new Formula(true, true, "L*B*H", "(V)");
            // The result for o1 with value 2.5 is what FindResult must return after reading.
            formula.AddResult(new Result { ObjID = "o1", Value = 2.5 });
            data.AddFormula(formula);
            wbsSection.AddQtoItemData(data);

            PerformanceFactorGroup group = new PerformanceFactorGroup("pg1", "Concrete work", "per m3");
            // CrewSize(2, 4) gives a maximum of 4, which the test reads back as a nullable uint.
            group.AddPerfFactor(new PerformanceFactor("pf1", "Pouring") { Unit = "h/m3", Effort = new Effort(1, 2, "h"), CrewSize = new CrewSize(2, 4) });
            group.AddPerfFactorGroup(new PerformanceFactorGroup("pg2", "Sub"));
            ((CpiFitSection)part.FitSection).AddPerformanceFactorGroup(group);
            return part;
        }

        [Fact]
        public void RecordsOfEverySectionAreReadBackAsWritten()
        {
            CpiObjects back = TestModels.RoundTrip(PartWithRecords(), out string written, out string rewritten);

            // Equal text from the written file and from writing the part read back shows that
            // reading keeps everything that writing puts out.
            Assert.Equal(written, rewritten);
            Assert.Equal(EUnit.m, ((Object2D)((Model.CPI.Container)back.ObjectSection.RootContainers.Single().Containers.Single()).Objects2D.Single()).Unit);
            Timeschedule schedule = (Timeschedule)back.ActivitySection.Schedules.Single();
            Assert.Equal("r-7", schedule.Ref);
            // CountAllActivities counts the nested a2 and a3 along with the top-level a1 and a4.
            Assert.Equal(4, schedule.CountAllActivities());
            Assert.Equal(2, ((Activity)schedule.Activities[0]).DurationAsDays);
            Assert.Equal("EUR", ((BaseCurrency)back.ActivitySection.BaseCurrency).Name);
            Assert.Equal("set-r", ((SetRef)((Act2Qto)back.ActivitySection.Act2Qtos.Single()).SetRefs.Single()).RefID);

            // references resolve to the instances read elsewhere in the part
            MsgGrp grp = (MsgGrp)back.ObjectSection.MsgGrps.Single();
            // The lookup by type and module must skip the first message, whose module is also
            // clash but whose type is the default.
            MsgInfo info = (MsgInfo)grp.FindMsgInfo((EMsgInfoType)1, "clash");
            Assert.Same(((LevelDef)back.ObjectSection.LevelDef).LevelSet["l1"], info.RefLevel);
            Assert.Same(back.ObjectSection.SetSection.FindSet("set-r"), ((MsgSet)info.MsgSets.Single()).RefSet);
            Assert.Equal("two walls clash", ((MsgTxt)info.MsgTxts.Single()).Content);
            // With the default type the same module finds the first message instead.
            Assert.Same(grp.MsgInfos.First(), grp.FindMsgInfo(default(EMsgInfoType), "clash"));
            // A module with no message gives null rather than an exception.
            Assert.Null(grp.FindMsgInfo((EMsgInfoType)1, "qto"));

            Category category = (Category)((Wbs)back.WbsSection.WbsList.Single()).Categories.Single();
            Assert.Equal("01.001", ((Position)category.Positions.Single()).RNoPart);
            Assert.NotNull(((Item)back.WbsSection.QtoItems.Single()).FindItem("i2"));
            Assert.Equal(2.5, ((Formula)((ItemData)back.WbsSection.QtoItemData.Single()).FormulaList.Single()).FindResult("o1").Value);
            PerformanceFactorGroup group = (PerformanceFactorGroup)back.FitSection.PerformanceFactorGroups.Single();
            Assert.Equal((uint?)4, ((CrewSize)((PerformanceFactor)group.PerfFactors.Single()).CrewSize).Max);
        }

        [Fact]
        public void FormulaKeepsOneResultPerObject()
        {
            Formula formula = new Formula(true, true, "L*B*H", "(V)");
            Result first = new Result { ObjID = "o1", Value = 2.5 };
            formula.AddResult(first);
            // A second result for o1 is ignored: the count stays at 2 and the first instance is
            // the one kept.
            formula.AddResult(new Result { ObjID = "o1", Value = 9 });
            formula.AddResult(new Result { ObjID = "o2", Value = 1 });

            Assert.Equal(2, formula.ResultsCount);
            Assert.Same(first, formula.FindResult("o1"));
            Assert.Null(formula.FindResult("o3"));
            // Removal matches on ObjID, so a new Result with only the ID removes the stored one.
            formula.RemoveResult(new Result { ObjID = "o1" });
            Assert.Null(formula.FindResult("o1"));
            // A formula without results returns null for any lookup.
            Assert.Null(new Formula().FindResult("o1"));
        }
    }
}
