/*
 * Base class for every MariaDB repository, mapping entities to tables by convention. Run opens a
 * fresh connection per statement, binds positional arguments as @p0, @p1 and so on, and hands the
 * command to a callback; Execute, Scalar and Query are thin wrappers over it. Query fills new
 * objects by reflection, and Save builds INSERT or UPDATE text from the entity's simple-typed
 * properties, so lists and related entities are never written. No transaction spans calls, and
 * each statement runs on its own connection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using MySqlConnector;

namespace DomainModel.Concrete
{
    /// <summary>
    /// MariaDB 仓储基类：表名即实体类名，列名即属性名
    /// </summary>
    public abstract class SqlRepository
    {
        /// <summary>
        /// Subclasses pass this to sibling repositories they construct, as SqlAuthoritiesRepository
        /// and SqlUserProfilesRepository do.
        /// </summary>
        protected readonly string _connectionString;

        protected SqlRepository(string connectionString)
        {
            _connectionString = connectionString;
        }

        private T Run<T>(string sql, object[] args, Func<MySqlCommand, T> action)
        {
            using (var connection = new MySqlConnection(_connectionString))
            using (var command = new MySqlCommand(sql, connection))
            {
                connection.Open();
                // Argument i becomes parameter @pi, so SQL text must use @p0, @p1 and so on in
                // argument order, and a null argument is sent as DBNull so it becomes SQL NULL.
                // Example: Execute(sql, "bob", 5) binds @p0 to "bob" and @p1 to 5.
                for (int i = 0; i < args.Length; i++)
                    command.Parameters.AddWithValue("@p" + i, args[i] ?? DBNull.Value);
                // The callback runs while the connection is open; whatever it returns must already
                // be fully read, which is why Query builds its whole list inside the callback
                // before the using blocks close the connection.
                return action(command);
            }
        }

        protected int Execute(string sql, params object[] args)
        {
            return Run(sql, args, c => c.ExecuteNonQuery());
        }

        protected object Scalar(string sql, params object[] args)
        {
            return Run(sql, args, c => c.ExecuteScalar());
        }

        /// <summary>
        /// 查询并按列名填充实体；空字符串列返回 ""
        /// </summary>
        protected List<T> Query<T>(string sql, params object[] args) where T : new()
        {
            return Run(sql, args, c =>
            {
                var list = new List<T>();
                using (var reader = c.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        var item = new T();
                        for (int i = 0; i < reader.FieldCount; i++)
                        {
                            // Columns are matched to public properties by exact name; a column
                            // with no property is ignored, and a property with no column keeps its
                            // default value.
                            var property = typeof(T).GetProperty(reader.GetName(i));
                            if (property != null)
                                property.SetValue(item, ToProperty(reader.GetValue(i), property.PropertyType));
                        }
                        list.Add(item);
                    }
                }
                return list;
            });
        }

        protected List<T> All<T>() where T : new()
        {
            // The class name, quoted in backticks, is used directly as the table name.
            return Query<T>("SELECT * FROM `" + typeof(T).Name + "`");
        }

        /// <summary>
        /// Id 为 0 时插入并设置新 Id，否则更新
        /// </summary>
        protected void Save<T>(T entity)
        {
            // Every entity passed here needs an int Id property, and an Id of 0 marks a new row.
            var id = typeof(T).GetProperty("Id");
            // Only writable simple-typed properties become columns, which keeps links such as
            // Parent, Children and Tags out of the SQL.
            var columns = typeof(T).GetProperties().Where(p => p.Name != "Id" && p.CanWrite && IsColumn(p.PropertyType)).ToList();
            var values = columns.Select(p => p.GetValue(entity, null)).ToList();
            if ((int)id.GetValue(entity, null) == 0)
            {
                // Example for an ArticleTag with Id 0: the text becomes INSERT INTO `ArticleTag`
                // with columns such as `ArticleId`,`Name` and placeholders @p0,@p1, followed by
                // SELECT LAST_INSERT_ID(), and the returned id is written back to the entity's Id.
                var sql = "INSERT INTO `" + typeof(T).Name + "` (" + string.Join(",", columns.Select(p => "`" + p.Name + "`")) + ") VALUES ("
                    + string.Join(",", columns.Select((p, i) => "@p" + i)) + "); SELECT LAST_INSERT_ID();";
                id.SetValue(entity, Convert.ToInt32(Scalar(sql, values.ToArray())), null);
            }
            else
            {
                // Id is appended after the column values so its placeholder index equals
                // columns.Count; with two columns the statement ends WHERE Id=@p2.
                values.Add(id.GetValue(entity, null));
                Execute("UPDATE `" + typeof(T).Name + "` SET " + string.Join(",", columns.Select((p, i) => "`" + p.Name + "`=@p" + i))
                    + " WHERE Id=@p" + columns.Count, values.ToArray());
            }
        }

        protected void Delete<T>(int id)
        {
            Execute("DELETE FROM `" + typeof(T).Name + "` WHERE Id=@p0", id);
        }

        private static bool IsColumn(Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            // Nullable wrappers are unwrapped first, so int?, decimal? and DateTime? count as
            // columns while lists and entity references do not.
            return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(DateTime) || type == typeof(decimal) || type == typeof(byte[]);
        }

        private static object ToProperty(object value, Type type)
        {
            if (value == DBNull.Value)
                return type == typeof(string) ? string.Empty : null;
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.ToObject(type, Convert.ToInt32(value));
            // A value already of the target type passes through unchanged; any other, such as a
            // long read for an int property, goes through Convert.ChangeType.
            return type.IsInstanceOfType(value) ? value : Convert.ChangeType(value, type);
        }
    }
}
