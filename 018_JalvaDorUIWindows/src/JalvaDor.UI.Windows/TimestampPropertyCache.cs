/*
 * Wraps an EntityRow that must not be null and answers indexer lookups for one property name by
 * returning the row's TimestampUtc. Every other name returns null. The row is fixed when the
 * object is constructed.
 */
using System;
using JalvaDor.Contracts.Tables.UI.Properties;

/// <summary>
/// A property cache around an <see cref="EntityRow"/> exposing its timestamp.
/// </summary>
internal sealed class TimestampPropertyCache : ITableEntityPropertyCache
{
    #region construction

    public
        TimestampPropertyCache
    (
        EntityRow       parameter
    )
    {
        if ( parameter == null )
            throw new ArgumentNullException ( ResourceStrings.GetString ( 1711096247 ) );

		SetSource ( parameter );
    }
	#endregion

    #region properties

    public EntityRow
        GetSource ()
    {
        return Source_;
    }

    private void
        SetSource ( EntityRow value )
    {
        Source_ = value;
    }
    #endregion

    #region ITableEntityPropertyCache
    public object
        this[string propertyName]
    {
        get
        {
            // String == compares ordinally and case-sensitively, and the resource string is
            // fetched again on every lookup.
            if ( propertyName == ResourceStrings.GetString ( 1711097408 ) )
                return GetSource ().TimestampUtc;
            else
                return null;
        }
    }
    #endregion

    #region fields
    private EntityRow       Source_;
    #endregion
}
