/*
 * Holds the data and view state of one file-system entry for display, and raises PropertyChanged
 * only for the properties that have notifying setters. Each notifying setter compares the new
 * value with the stored one and returns early when they match, so assigning the same value again
 * raises nothing. The remaining auto-properties change silently, so a bound view sees their new
 * values only when some other event makes it refresh. Annotations is created once per node and
 * cannot be replaced.
 */
using JalvaDor.Contracts;
using JalvaDor.Contracts.Files.FileSystem.Provider;
using JalvaDor.UI.Windows.Presentation.Controls;
using System;
using System.ComponentModel;

internal sealed class FileSystemNode : IFileSystemNode, INotifyPropertyChanged
{
    #region Temporary Solution
    public string ID { get; set; }
    #endregion

    #region View Properties

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            // This is an ordinal string comparison, so assigning null when the name is already
            // null raises nothing.
            if (name == value)
                return;

            name = value;

            FirePropertyChangedEvent(nameof(Name));
        }
    }

    public string Path { get; set; }

    public string Checksum { get; set; }

    public string ContentType { get; set; }

    public string CacheControl { get; set; }

    public long? Size
    {
        get
        {
            return size;
        }
        set
        {
            // The lifted comparison on long? treats null as equal to null and never equal to a
            // number, so clearing a known size to null still notifies.
            if (size == value)
                return;

            size = value;

            FirePropertyChangedEvent(nameof(Size));
        }
    }

    public DateTime? CreationTimeUtc { get; set; }

    public DateTime? LastModificationTimeUtc
    {
        get
        {
            return lastModificationTimeUtc;
        }
        set
        {
            if (lastModificationTimeUtc == value)
                return;

            lastModificationTimeUtc = value;

            FirePropertyChangedEvent(nameof(LastModificationTimeUtc));
        }
    }

    public FileSystemNodeType NodeType { get; set; }

    public FileSystemNodeAttributes Attributes { get; set; }

    public object AdditionalInfo { get; set; }

    public object DisplaySmallImage
    {
        get
        {
            return displaySmallImage;
        }
        set
        {
            // Operator == on object compares references, so a different image object with the same
            // content still raises the event.
            if (displaySmallImage == value)
                return;

            displaySmallImage = value;

            FirePropertyChangedEvent(nameof(DisplaySmallImage));
        }
    }

    public object DisplayLargeImage
    {
        get
        {
            return displayLargeImage;
        }
        set
        {
            if (displayLargeImage == value)
                return;

            displayLargeImage = value;

            FirePropertyChangedEvent(nameof(DisplayLargeImage));
        }
    }

    public object SmallImage { get; set; }

    public object LargeImage { get; set; }

    public object FileTypeSmallImage { get; set; }

    public object FileTypeLargeImage { get; set; }

    public bool IsCut
    {
        get
        {
            return isCut;
        }

        set
        {
            if (isCut == value)
                return;

            isCut = value;

            // A null property name reports that all properties may have changed, so every binding
            // on the node refreshes, not just IsCut.
            FirePropertyChangedEvent(null);
        }
    }

    public bool IsInactiveHighlighted
    {
        get
        {
            return isInactiveHighlighted;
        }

        set
        {
            if (isInactiveHighlighted == value)
                return;

            isInactiveHighlighted = value;

            FirePropertyChangedEvent(nameof(IsInactiveHighlighted));
        }
    }

    public bool IsDropHighlighted
    {
        get
        {
            return isDropHighlighted;
        }

        set
        {
            if (isDropHighlighted == value)
                return;

            isDropHighlighted = value;

            FirePropertyChangedEvent(nameof(IsDropHighlighted));
        }
    }

    public bool IsContextMenuHighlighted
    {
        get
        {
            return isContextMenuHighlighted;
        }
        set
        {
            if (isContextMenuHighlighted == value)
                return;
            isContextMenuHighlighted = value;
            FirePropertyChangedEvent(nameof(IsContextMenuHighlighted));
        }
    }

    public Annotations Annotations
    {
        get
        {
            return annotations;
        }
        set
        {
            // Any assignment throws, even of the current object; callers work on the instance
            // returned by the getter instead.
            throw new InvalidOperationException("Can't set a new annotations object");
        }
    }

    #endregion

    #region Private Methods

    private void FirePropertyChangedEvent(string propertyName)
    {
        // The null-conditional call skips raising the event when no handler is attached.
        PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
    }
    #endregion

    #region Event Handling

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    #endregion

    #region Convenience Methods
    public override string ToString()
    {
        // A node without an ID renders as an empty string rather than null.
        return ID ?? string.Empty;
    }
    #endregion

    #region Search

    public bool IsSearchResult { get; set; }

    public TextHighlightSegment SearchHighlightSegment { get; set; }
    #endregion

    private string name;
    private long? size;
    private DateTime? lastModificationTimeUtc;

    private object displaySmallImage;
    private object displayLargeImage;

    private bool isCut;
    private bool isInactiveHighlighted;
    private bool isDropHighlighted;
    private bool isContextMenuHighlighted;
    /// <summary>
    /// It is readonly and created with the node, so the getter returns the same instance for the
    /// node's whole lifetime.
    /// </summary>
    private readonly Annotations annotations = new Annotations();
}
