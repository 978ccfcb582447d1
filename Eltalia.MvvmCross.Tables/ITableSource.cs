namespace Eltalia.MvvmCross.Tables
{
    using System.Collections.Generic;

    /// <summary>
    ///     Interface for a table source.
    /// </summary>
    public interface ITableSource : ITableItem
    {
        /// <summary>
        ///     The table sections.
        /// </summary>
        IEnumerable<ITableSection> Sections { get; set; }

        /// <summary>
        /// Begins table updates.
        /// </summary>
        /// <param name="animation"> Animation to use when table animations. Falls back to
        /// TableItemAnimation.Automatic. </param>
        void BeginTableUpdates(TableItemAnimation animation = TableItemAnimation.Automatic);

        /// <summary>
        /// Gets the table update animation.
        /// </summary>
        /// <value>The table update animation.</value>
        TableItemAnimation TableUpdateAnimation { get; }

        /// <summary>
        /// Gets a value indicating whether this <see cref="ITableSource"/> is updating.
        /// </summary>
        /// <value><c>true</c> if updating; otherwise, <c>false</c>.</value>
        bool Updating { get; }

        /// <summary>
        /// Ends the table updates.
        /// </summary>
        void EndTableUpdates();

        /// <summary>
        ///     Add a section.
        /// </summary>
        /// <param name="section">Section to add.</param>
        void Add(ITableSection section);

        /// <summary>
        ///     Add sections.
        /// </summary>
        /// <param name="sections">Section to add.</param>
        void AddRange(IEnumerable<ITableSection> sections);

        /// <summary>
        /// Insert a specific section.
        /// </summary>
        /// <param name="section">Section to add.</param>
        /// <param name="index">The section index.</param>
        void Insert(int index, ITableSection section);

        /// <summary>
        /// Remove a specific section.
        /// </summary>
        /// <param name="section">Section to remove.</param>
        void Remove(ITableSection section);

        /// <summary>
        /// Remove a section at a specific index.
        /// </summary>
        /// <param name="index">Index to remove the item from.</param>
        ITableSection RemoveAt(int index);

        /// <summary>
        /// Clear all the table sections
        /// </summary>
        void Clear();

        /// <summary>
        /// Retrieve a specific section.
        /// </summary>
        /// <param name="identifier">Identifier for the section to return.</param>
        ITableSection Section(string identifier);
    }
}
