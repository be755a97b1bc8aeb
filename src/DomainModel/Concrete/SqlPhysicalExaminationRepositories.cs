/*
 * Serves the physical-examination data: the item tree with its options, examination records with
 * their per-item values, PeResult rows with diagnosis details, and collective count rows. Each
 * repository reads whole tables through SqlRepository.All and links related rows in memory by id
 * before wrapping the list as IQueryable. Records reaches across to SqlUserProfilesRepository,
 * whose Profiles load also attaches departments, articles and authorities to every profile, so
 * reading Records is the heaviest call here. Writes use the generic Save and Delete, plus a bulk
 * delete of a record's details by RecordId.
 */
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlPhysicalExaminationItemsRepository : SqlRepository, IPhysicalExaminationItemsRepository
    {
        public SqlPhysicalExaminationItemsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PhysicalExaminationItem> Items
        {
            get
            {
                // Options are loaded once and split per item below, sorted by ascending Id.
                var options = All<PhysicalExaminationItemOption>();
                var items = All<PhysicalExaminationItem>();
                foreach (var item in items)
                {
                    // Parent, Children and Options all point into the lists loaded above; an item
                    // with no options or children gets empty lists, and one whose ParentId is null
                    // or unmatched gets a null Parent.
                    item.Parent = items.FirstOrDefault(i => i.Id == item.ParentId);
                    item.Children = items.Where(i => i.ParentId == item.Id).ToList();
                    item.Options = options.Where(o => o.ItemId == item.Id).OrderBy(o => o.Id).ToList();
                }
                return items.AsQueryable();
            }
        }

        public void Save(PhysicalExaminationItem item, bool submitChanges)
        {
            Save<PhysicalExaminationItem>(item);
        }

        public void Delete(int id)
        {
            Delete<PhysicalExaminationItem>(id);
        }
    }

    public class SqlPhysicalExaminationItemOptionsRepository : SqlRepository, IPhysicalExaminationItemOptionsRepository
    {
        public SqlPhysicalExaminationItemOptionsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PhysicalExaminationItemOption> Options
        {
            get { return All<PhysicalExaminationItemOption>().AsQueryable(); }
        }
    }

    public class SqlPhysicalExaminationRecordsRepository : SqlRepository, IPhysicalExaminationRecordsRepository
    {
        public SqlPhysicalExaminationRecordsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PhysicalExaminationRecord> Records
        {
            get
            {
                // Profiles are matched by PoliceId rather than by user name, so a record whose
                // PoliceId is null or matches no profile gets a null Profile, and if two profiles
                // share a PoliceId the first one found is used.
                var profiles = new SqlUserProfilesRepository(_connectionString).Profiles.ToList();
                var details = All<PhysicalExaminationDetail>();
                var records = All<PhysicalExaminationRecord>();
                foreach (var record in records)
                {
                    record.Profile = profiles.FirstOrDefault(p => p.PoliceId == record.PoliceId);
                    // Details come from the single table load above; a record with no detail rows
                    // gets an empty list.
                    record.Details = details.Where(d => d.RecordId == record.Id).ToList();
                }
                return records.AsQueryable();
            }
        }

        public void Save(PhysicalExaminationRecord record, bool submitChanges)
        {
            Save<PhysicalExaminationRecord>(record);
        }

        public void Delete(int id)
        {
            // Only the record row is deleted; its detail rows are removed through
            // SqlPhysicalExaminationDetailsRepository.DeleteByRecordId.
            Delete<PhysicalExaminationRecord>(id);
        }
    }

    public class SqlPhysicalExaminationDetailsRepository : SqlRepository, IPhysicalExaminationDetailsRepository
    {
        public SqlPhysicalExaminationDetailsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PhysicalExaminationDetail> Items
        {
            get { return All<PhysicalExaminationDetail>().AsQueryable(); }
        }

        public void Save(PhysicalExaminationDetail detail, bool submitChanges)
        {
            Save<PhysicalExaminationDetail>(detail);
        }

        public void DeleteByRecordId(int recordId)
        {
            // One statement removes every detail of the record, whatever their count; a record
            // with no details simply affects no rows.
            Execute("DELETE FROM PhysicalExaminationDetail WHERE RecordId=@p0", recordId);
        }
    }

    public class SqlPeResultRepository : SqlRepository, IPeResultRepository
    {
        public SqlPeResultRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PeResult> Items
        {
            get
            {
                var details = All<PeResultDetail>();
                var results = All<PeResult>();
                foreach (var result in results)
                    result.Details = details.Where(d => d.PeResultId == result.Id).ToList();
                return results.AsQueryable();
            }
        }
    }

    public class SqlPeResultDetailRepository : SqlRepository, IPeResultDetailRepository
    {
        public SqlPeResultDetailRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PeResultDetail> Items
        {
            get { return All<PeResultDetail>().AsQueryable(); }
        }
    }

    public class SqlPeCollectiveResultRepository : SqlRepository, IPeCollectiveResultRepository
    {
        public SqlPeCollectiveResultRepository(string connectionString) : base(connectionString) { }

        public IQueryable<PeCollectiveResult> Items
        {
            get { return All<PeCollectiveResult>().AsQueryable(); }
        }
    }
}
