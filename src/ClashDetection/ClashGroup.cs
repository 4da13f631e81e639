/*
 * Bundles a set of clashes with a key, priority, review state, notes and pixmaps. The clash set
 * starts out known only by the id stored through SetRefID. ResolveReferences looks that id up in
 * the section's set section, so SetRefID has to be called first. If the set still holds unresolved
 * element ids and the section is a clash section, ResolveReferences maps every clash id across all
 * reports and runs, lets the set resolve against that map, and points each resolved Clash back at
 * this group. AddClash and RemoveClash keep that Group back-reference in step with set membership,
 * while the ID variants only change the set.
 */
using System.Collections.Generic;
using System.Linq;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model.ClashDetection
{
    public class ClashGroup : CpiObject, IClashGroup
    {
        public ClashGroup(string id, string name)
            : base(id, name)
        {
        }

        public ClashGroup(IInitializer initializer)
            : base(initializer.Id, initializer.Name)
        {
        }

        List<Note> _notes = new List<Note>();
        public List<Note> NoteList
        {
            get { return _notes; }
        }

        List<Pixmap> _pixmaps = new List<Pixmap>();
        public List<Pixmap> PixmapList
        {
            get { return _pixmaps; }
        }

        string _refID = null;
        public ObjectSet ClashSet { get; set; }

        public void ResolveReferences(CpiSection section)
        {
            // The lookup result is used directly on the next line, so the referenced set must
            // exist and be an ObjectSet.
            ClashSet = section.SetSection.FindSet(_refID) as ObjectSet;
            // The id map is built only when the set still has ids to resolve; a fully resolved set
            // is left as it is.
            if (ClashSet.UnresolvedElementIDsCount > 0)
            {
                CpiClashSection clashSection = section as CpiClashSection;
                if (clashSection == null)
                {
                    // For any other section type the set keeps its unresolved ids, and no clash
                    // gets this group as its Group.
                    return;
                }

                Dictionary<string, IClash> dictionary = new Dictionary<string, IClash>();
                foreach (IClashReport clashReport in clashSection.ClashReports)
                {
                    foreach (IClashRun clashRun in clashReport.ClashRuns)
                    {
                        foreach (IClash clash in clashRun.Clashes)
                        {
                            // The first clash seen for an id wins, in report, run and clash order,
                            // so an id repeated in another run neither replaces it nor makes Add
                            // throw.
                            if (!dictionary.ContainsKey(clash.ID))
                            {
                                dictionary.Add(clash.ID, clash);
                            }
                        }
                    }
                }

                ClashSet.ResolveReferences<IClash>(dictionary);

                Clash cs;
                // This walks every element, including ones resolved earlier, and skips elements
                // that are IClash but not the concrete Clash.
                foreach (ICpiObject io in ClashSet.ElementList)
                {
                    cs  = io as Clash;
                    if (cs != null)
                    {
                        cs.Group = this;
                    }
                }
            }
        }

        public override bool IsValid(ValidationContext context)
        {
            bool bIsValid = base.IsValid(context);
            // Combining with &= instead of && makes every check run even after an earlier one has
            // failed.
            bIsValid &= CpiValidator.ValidateProperty(this, "Key", this.Key, 5, true, context);
            bIsValid &= CpiValidator.ValidateProperty(this, "ClashSet", ClashSet, false, context);
            if (context.CanCheckHierachy)
            {
                // Child notes and pixmaps are validated only when the context allows hierarchy
                // checks.
                foreach (QuariNex.Components.CPI.INote note in this.Notes)
                {
                    bIsValid &= note.IsValid(context);
                }
                foreach (QuariNex.Components.CPI.IPixmap pixmap in this.Pixmaps)
                {
                    bIsValid &= pixmap.IsValid(context);
                }
            }
            return bIsValid;
        }

        public void AddClashID(string id)
        {
            ClashSet.AddElementID(id);
        }

        /// <summary>
        /// The argument must be a concrete Clash, since the cast result is dereferenced without a
        /// check; ClashSet must already be set.
        /// </summary>
        public void AddClash(IClash iclash)
        {
            ClashSet.AddElement(iclash);
            Clash clash = iclash as Clash;
            clash.Group = this;
        }

        public void RemoveClashID(string id)
        {
            ClashSet.RemoveElementID(id);
        }

        /// <summary>
        /// Clears the back-reference so the removed clash no longer points at this group; the same
        /// Clash precondition applies.
        /// </summary>
        public void RemoveClash(IClash iclash)
        {
            ClashSet.RemoveElement(iclash);
            Clash clash = iclash as Clash;
            clash.Group = null;
        }

        public string Key { get; set; }

        /// <summary>
        /// Starts at -1 until a priority is assigned.
        /// </summary>
        int _priority = -1;
        public int Priority
        {
            get
            {
                return _priority;
            }
            set
            {
                _priority = value;
            }
        }

        public QuariNex.Components.CPI.ISet Set
        {
            get
            {
                return ClashSet;
            }
        }
        public void SetRefID( string id)
        {
            _refID = id;
        }

        public string GetRefID()
        {
            return _refID;
        }

        EReviewState _reviewState;
        public EReviewState ReviewState
        {
            get { return _reviewState; }
            set
            {
                if (_reviewState == value)
                {
                    return;
                }
                _reviewState = value;
            }
        }

        public IEnumerable<INote> Notes
        {
            get
            {
                return _notes.Cast<INote>();
            }
        }

        public void AddNote(INote note)
        {
            // An INote that is not a Note is stored as a null entry, because of the as cast.
            _notes.Add(note as Note);
        }

        public void RemoveNote(INote note)
        {
            _notes.Remove(note as Note);
        }

        public IEnumerable<QuariNex.Components.CPI.IPixmap> Pixmaps
        {
            get
            {
                return _pixmaps.Cast<QuariNex.Components.CPI.IPixmap>();
            }
        }

        public void AddPixmap(QuariNex.Components.CPI.IPixmap pixmap)
        {
            // As with notes, a pixmap that is not a Pixmap is stored as null.
            _pixmaps.Add(pixmap as Pixmap);
        }

        public void RemovePixmap(QuariNex.Components.CPI.IPixmap pixmap)
        {
            _pixmaps.Remove(pixmap as Pixmap);
        }
    }
}
