/*
 * Root of a table: holds its sections in an observable collection, keeps each section's weak
 * parent pointing back at it, and tracks an update phase for bound views. BeginTableUpdates
 * records the animation and sets Updating, and EndTableUpdates restores Automatic and clears
 * Updating. Each of these steps raises a property change only when the value differs. Sections are
 * handled the same way TableSection handles rows: method calls raise collection events on the
 * existing collection, while assigning Sections replaces it and raises a Sections change.
 */
namespace Eltalia.MvvmCross.Tables
{
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    /// <summary>
    ///     Implementation for ITableSource.
    /// </summary>
    public class TableSource : TableItem, ITableSource
    {
        /// <summary>
        /// Starts at Automatic, the same value EndTableUpdates restores.
        /// </summary>
        private TableItemAnimation _tableUpdateAnimation = TableItemAnimation.Automatic;

        #region Public Methods

        /// <summary>
        ///     Begin updates to the underlying source.
        /// </summary>
        public void BeginTableUpdates(TableItemAnimation animation = TableItemAnimation.Automatic)
        {
            // The animation is set before Updating, so a view reacting to the Updating change
            // already reads the chosen animation. Calls do not nest: a second Begin only changes
            // the animation, and one End finishes the phase.
            TableUpdateAnimation = animation;
            Updating = true;
        }

        /// <summary>
        /// Gets or sets the table update animation.
        /// </summary>
        /// <value>The table update animation.</value>
        public TableItemAnimation TableUpdateAnimation {
            get
            {
                return _tableUpdateAnimation;
            }
            protected set
            {
                // The setter is protected, so outside code changes the animation only through
                // BeginTableUpdates and EndTableUpdates.
                if (value == _tableUpdateAnimation)
                {
                    return;
                }
                _tableUpdateAnimation = value;
                RaisePropertyChanged(() => TableUpdateAnimation);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="TableSource"/> is updating.
        /// </summary>
        /// <value><c>true</c> if updating; otherwise, <c>false</c>.</value>
        public bool Updating {
            get
            {
                return _updating;
            }
            protected set
            {
                if (value == _updating)
                {
                    return;
                }
                _updating = value;
                RaisePropertyChanged(() => Updating);
            }
        }

        /// <summary>
        /// End updates to the underlying source.
        /// </summary>
        public void EndTableUpdates()
        {
            // Example: after BeginTableUpdates(Fade), this raises TableUpdateAnimation (Fade to
            // Automatic) and then Updating (true to false). Calling it when not updating and with
            // Automatic already set raises nothing.
            this.TableUpdateAnimation = TableItemAnimation.Automatic;
            this.Updating = false;
        }

        private bool _updating;

        #endregion

        #region Properties

        /// <summary>
        ///     Observable version of <see cref="Sections" />.
        /// </summary>
        private ObservableCollection<ITableSection> ObservableSections
        {
            get
            {
                // Created lazily, so Sections never returns null, even after being set to null.
                return _observableSections ?? (_observableSections = new ObservableCollection<ITableSection>());
            }
            set
            {
                _observableSections = value;
            }
        }

        private ObservableCollection<ITableSection> _observableSections;

        /// <summary>
        ///     The table sections.
        /// </summary>
        public IEnumerable<ITableSection> Sections
        {
            get
            {
                return ObservableSections;
            }
            set
            {
                if (value != null)
                {
                    // Enumerated once, so the instances that get their parent set are the ones
                    // stored.
                    var sections = value.ToArray();
                    foreach (var section in sections)
                    {
                        section.WeakParent = this;
                    }
                    _observableSections = new ObservableCollection<ITableSection>(sections);
                }
                else
                {
                    _observableSections = null;
                }
                // Raised whether a new collection or null was assigned, since the collection a
                // view was bound to is replaced either way.
                RaisePropertyChanged(() => Sections);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        ///     Add a section.
        /// </summary>
        /// <param name="section">Section to add.</param>
        public void Add(ITableSection section)
        {
            section.WeakParent = this;
            ObservableSections.Add(section);
        }

        /// <summary>
        ///     Add sections.
        /// </summary>
        /// <param name="sections">Section to add.</param>
        public void AddRange(IEnumerable<ITableSection> sections)
        {
            // Each section goes through Add, which raises one collection event per section.
            foreach (var section in sections)
            {
                this.Add(section);
            }
        }

        /// <summary>
        ///     Insert a section.
        /// </summary>
        /// <param name="section">Section to add.</param>
        public void Insert(int index, ITableSection section)
        {
            // Index may range from 0 to Count inclusive, and Count appends.
            section.WeakParent = this;
            ObservableSections.Insert(index, section);
        }

        /// <summary>
        ///     Clear (emptiness) !
        /// </summary>
        public void Clear()
        {
            // Empties the existing collection in place with one reset event instead of replacing
            // it, so bound views keep the same collection instance.
            ObservableSections.Clear();
        }

        /// <summary>
        ///     Remove a section.
        /// </summary>
        /// <param name="section">Section to remove.</param>
        public void Remove(ITableSection section)
        {
            // A section not held here is ignored, and its parent link stays unchanged.
            if (!ObservableSections.Contains(section))
            {
                return;
            }

            section.WeakParent = null;
            ObservableSections.Remove(section);
        }

        /// <summary>
        ///     Remove a section at a specific index.
        /// </summary>
        /// <param name="index">Index to remove the item from.</param>
        public ITableSection RemoveAt(int index)
        {
            // Read first so the section can be detached and returned; a bad index throws before
            // anything changes.
            var section = ObservableSections[index];
            section.WeakParent = null;
            ObservableSections.RemoveAt(index);
            return section;
        }

        /// <summary>
        ///     Retrieve a specific section.
        /// </summary>
        /// <param name="identifier">Identifier for the section to return.</param>
        public ITableSection Section(string identifier)
        {
            // Returns the first section whose Id equals identifier, or null. Identifier must be
            // non-null because Equals is called on it.
            return ObservableSections.FirstOrDefault(s => identifier.Equals(s.Id));
        }

        #endregion
    }
}
