/*
 * Implements the site's small repositories on top of SqlRepository. Links, positions and resources
 * go through its generic All, Save and Delete helpers. Configuration values and search keywords
 * are read and written with hand-written SQL through Scalar, Execute and Query. Each class passes
 * its connection string to the base class. Each collection property wraps the base result in
 * AsQueryable, so any further filtering or sorting on it runs in memory over what the base call
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlLinksRepository : SqlRepository, ILinksRepository
    {
        public SqlLinksRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Link> Links
        {
            get { return All<Link>().AsQueryable(); }
        }

        public void Save(Link link)
        {
            Save<Link>(link);
        }

        public void Delete(int id)
        {
            Delete<Link>(id);
        }
    }

    public class SqlPositionsRepository : SqlRepository, IPositionsRepository
    {
        public SqlPositionsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Position> Positions
        {
            get { return All<Position>().AsQueryable(); }
        }

        public void Save(Position position, bool submitChanges)
        {
            Save<Position>(position);
        }

        public void Delete(int id)
        {
            Delete<Position>(id);
        }
    }

    public class SqlConfigurationsRepository : SqlRepository, IConfigurationsRepository
    {
        public SqlConfigurationsRepository(string connectionString) : base(connectionString) { }

        public string this[string key]
        {
            // Returns null when no row matches or when the Value column is not a string, because
            // of the as cast.
            get { return Scalar("SELECT Value FROM Configuration WHERE `Key`=@p0", key) as string; }
            // Upsert: inserts the pair, or, when the key already exists, overwrites Value with the
            // same @p1, so assigning a key twice keeps one row with the latest value.
            set { Execute("INSERT INTO Configuration (`Key`, Value) VALUES (@p0, @p1) ON DUPLICATE KEY UPDATE Value=@p1", key, value); }
        }
    }

    public class SqlResourcesRepository : SqlRepository, IResourcesRepository
    {
        public SqlResourcesRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Resource> Resources
        {
            // Lists every resource but selects only the metadata columns named here; Download
            // below uses SELECT * to read the full row of a single resource.
            get { return Query<Resource>("SELECT Id, FileName, OriginalFileName, ContentType, PostUserName, PostTime FROM Resource").AsQueryable(); }
        }

        public Resource Download(int id)
        {
            return Query<Resource>("SELECT * FROM Resource WHERE Id=@p0", id).FirstOrDefault();
        }

        public void Upload(Resource resource)
        {
            // The post time is stamped from the server's local clock on upload and overwrites any
            // value the caller set.
            resource.PostTime = DateTime.Now;
            Save<Resource>(resource);
        }

        public void Delete(int id)
        {
            Delete<Resource>(id);
        }
    }

    public class SqlKeywordsRepository : SqlRepository, IKeywordsRepository
    {
        public SqlKeywordsRepository(string connectionString) : base(connectionString) { }

        public IEnumerable<string> List(int count, SearchType type)
        {
            // Most-used words come first: rows are ordered by Count descending, ties go to the
            // lower Id, and at most count rows are returned. For example, counts 5, 3, 3 with
            // count 2 yield the 5 and the 3 with the lower Id.
            return Query<Keyword>("SELECT Word FROM Keyword WHERE Type=@p0 ORDER BY Count DESC, Id LIMIT @p1", (int)type, count).Select(k => k.Word).ToList();
        }

        public void Add(string keyword, SearchType type)
        {
            // The first search of a word inserts it with Count 1; a repeat that hits the duplicate
            // key adds 1 instead, and that Count is what List ranks by.
            Execute("INSERT INTO Keyword (Word, Type, Count) VALUES (@p0, @p1, 1) ON DUPLICATE KEY UPDATE Count=Count+1", keyword, (int)type);
        }

        /// <summary>
        /// Row shape for the single Word column that List reads.
        /// </summary>
        private class Keyword
        {
            public string Word { get; set; }
        }
    }
}
