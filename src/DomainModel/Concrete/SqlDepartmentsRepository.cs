/*
 * Reads and writes the department tree. Departments loads the whole table once and links each
 * department to its Parent and Children in memory, so walking the tree later never returns to the
 * database; a department whose ParentId is null or unmatched becomes a root with a null Parent.
 */
using System.Linq;
using DomainModel.Abstract;
using DomainModel.Entities;

namespace DomainModel.Concrete
{
    public class SqlDepartmentsRepository : SqlRepository, IDepartmentsRepository
    {
        public SqlDepartmentsRepository(string connectionString) : base(connectionString) { }

        public IQueryable<Department> Departments
        {
            get
            {
                var departments = All<Department>();
                foreach (var department in departments)
                {
                    department.Parent = departments.FirstOrDefault(d => d.Id == department.ParentId);
                    department.Children = departments.Where(d => d.ParentId == department.Id).ToList();
                }
                return departments.AsQueryable();
            }
        }

        public void Save(Department department, bool submitChanges)
        {
            Save<Department>(department);
        }

        public void Delete(int id)
        {
            // Only this row is removed; IAuthoritiesRepository.DeleteDepartmentAuthorities clears
            // the authorities tied to the department.
            Delete<Department>(id);
        }
    }
}
