/*
 * Stand-in for the platform's SDK, which no registry serves: report queries, answered on a
 * background task from what the stand-in engine holds, through the BeginQuery/EndQuery pair.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;

namespace Genetec.Sdk.Queries
{
    public class QueryCompletedEventArgs : EventArgs
    {
        public QueryCompletedEventArgs(DataTable data)
        {
            Data = data;
        }

        public DataTable Data { get; }
    }

    public class TimeRangeFilter
    {
        private DateTime m_start;
        private TimeSpan m_span;

        public void SetTimeRange(DateTime start, TimeSpan span)
        {
            m_start = start;
            m_span = span;
        }

        internal bool Contains(DateTime time)
        {
            return time >= m_start && time < m_start + m_span;
        }
    }

    public abstract class ReportQuery
    {
        internal ReportQuery(Engine engine)
        {
            Engine = engine;
        }

        internal Engine Engine { get; }

        public int MaximumResultCount { get; set; } = int.MaxValue;

        /// <summary>
        /// QueryTimeout is stored but never read in this stub, so a query here runs to its end. On
        /// the platform it bounds how long the query may take.
        /// </summary>
        public int QueryTimeout { get; set; }

        public TimeRangeFilter TimeRange { get; } = new TimeRangeFilter();

        public IAsyncResult BeginQuery(AsyncCallback callback, object state)
        {
            var query = Task.Factory.StartNew(_ => new QueryCompletedEventArgs(Query()), state);
            if (callback != null)
            {
                query.ContinueWith(task => callback(task));
            }

            return query;
        }

        public QueryCompletedEventArgs EndQuery(IAsyncResult asyncResult)
        {
            return ((Task<QueryCompletedEventArgs>)asyncResult).GetAwaiter().GetResult();
        }

        internal abstract DataTable Query();
    }

    public class EntityConfigurationQuery : ReportQuery
    {
        internal EntityConfigurationQuery(Engine engine) : base(engine)
        {
        }

        public IList<EntityType> EntityTypeFilter { get; } = new List<EntityType>();

        public bool DownloadAllRelatedData { get; set; }

        public int PageSize { get; set; }

        /// <summary>Counted from 1.</summary>
        public int Page { get; set; }

        internal override DataTable Query()
        {
            var table = new DataTable();
            table.Columns.Add("Guid", typeof(Guid));
            table.Columns.Add("Name", typeof(string));
            table.Columns.Add("EntityType", typeof(EntityType));
            var page = Engine.Entities
                .Where(entity => EntityTypeFilter.Contains(entity.EntityType))
                .OrderBy(entity => entity.Guid)
                .Skip((Page - 1) * PageSize)
                .Take(PageSize);
            foreach (var entity in page)
            {
                table.Rows.Add(entity.Guid, entity.Name, entity.EntityType);
                if (DownloadAllRelatedData)
                {
                    Engine.Cache(entity.Guid);
                }
            }

            return table;
        }
    }
}

namespace Genetec.Sdk.Queries.LicensePlateManagement
{
    public class ReadByIdQuery : ReportQuery
    {
        internal ReadByIdQuery(Engine engine) : base(engine)
        {
        }

        public Guid ReadId { get; set; }

        public Guid UnitSource { get; set; }

        internal override DataTable Query()
        {
            var table = new DataTable();
            table.Columns.Add("UnitGuid", typeof(Guid));
            table.Columns.Add("ReadGuid", typeof(Guid));
            table.Columns.Add("Timestamp", typeof(DateTime));
            table.Columns.Add("Plate", typeof(string));
            var reads = Engine.Reads
                .Where(read => read.ReadGuid == ReadId && read.UnitGuid == UnitSource && TimeRange.Contains(read.Timestamp))
                .Take(MaximumResultCount);
            foreach (var read in reads)
            {
                table.Rows.Add(read.UnitGuid, read.ReadGuid, read.Timestamp, read.Plate);
            }

            return table;
        }
    }
}
