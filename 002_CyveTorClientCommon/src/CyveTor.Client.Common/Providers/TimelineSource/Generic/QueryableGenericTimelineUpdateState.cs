/*
 * Holds the state of one queryable timeline update: a start time fixed at construction, a timeline
 * array callers may replace, and a synchronization flag that can be raised but never cleared.
 */
using System;
using CyveTor.Client.Tracker.Storage;
using Shared.Storage.Timelines;

namespace CyveTor.Client.Common.Providers.TimelineSource.Generic
{
  public class QueryableGenericTimelineUpdateState :
    IQueryableTimelineUpdateState
  {
    #region Fields

    private readonly DateTime m_UpdateStartUtcTime;
    private Timeline[] m_Timelines;
    /// <summary>
    /// Defaults to false and only SetRequiresSynchronization changes it.
    /// </summary>
    private bool m_RequiresSynchronization;

    #endregion

    #region Properties

    public DateTime UpdateStartUtcTime
    {
      get { return m_UpdateStartUtcTime; }
    }

    public Timeline[] Timelines
    {
      get { return m_Timelines; }
      private set { m_Timelines = value; }
    }

    public bool RequiresSynchronization
    {
      get { return m_RequiresSynchronization; }
      private set { m_RequiresSynchronization = value; }
    }

    #endregion

    #region Constructors

    /// <summary>
    /// The array reference is stored as passed, without a copy or null check.
    /// </summary>
    public QueryableGenericTimelineUpdateState(DateTime updateStartUtcTime, Timeline[] timelines)
    {
      m_UpdateStartUtcTime = updateStartUtcTime;
      Timelines = timelines;
    }

    #endregion

    #region Methods

    /// <summary>
    /// Replaces the whole array reference rather than merging into the old one.
    /// </summary>
    public void SetTimelines(Timeline[] updatedTimelines)
    {
      Timelines = updatedTimelines;
    }

    /// <summary>
    /// Calling this more than once leaves the flag true.
    /// </summary>
    public void SetRequiresSynchronization()
    {
      RequiresSynchronization = true;
    }

    #endregion
  }
}
