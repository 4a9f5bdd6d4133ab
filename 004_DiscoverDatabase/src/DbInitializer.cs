/*
 * Database initializer that, once the database exists, brings its schema up to date by running SQL
 * script files whose numbers are compared with SQLite's user_version counter.
 */
using System;
using System.Data.Entity;
using System.IO;
using System.Linq;

namespace DatabaseService
{
    internal class DbInitializer<TContext> : CreateDatabaseIfNotExists<TContext>, IDatabaseInitializer<TContext> where TContext : DbContext
    {
        /// <summary>
        /// This is implemented explicitly, so calls made through the interface reach this method
        /// instead of the base class's creation logic; a database that does not exist is left
        /// alone.
        /// </summary>
        void IDatabaseInitializer<TContext>.InitializeDatabase(TContext context)
        {
            if (context.Database.Exists())
            {
                Migrate(context);
            }
        }

        /// <summary>
        /// Applies SQL scripts by comparing file-name numbers with SQLite's user_version. The scripts
        /// are read from Database/Migrations beside the program, whatever the working directory.
        /// </summary>
        private void Migrate(DbContext context)
        {
            // This method reads user_version but never writes it.
            int userVersion = context.Database.SqlQuery<int>("PRAGMA user_version").FirstOrDefault();

            if (userVersion == 0)
            {
                string script = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database/Migrations/initial.sql"));
                context.Database.ExecuteSqlCommand(script);
            }

            foreach (string file in Directory.GetFiles(Path.Combine(AppContext.BaseDirectory, "Database/Migrations/"), "*.sql"))
            {
                // Example: with user_version 2, 1.sql is skipped and 3.sql and 4.sql run;
                // initial.sql fails TryParse and is skipped here. When initial.sql has just run,
                // userVersion is still 0, so every numbered script runs after it.
                if (int.TryParse(Path.GetFileName(file).Split('.').First(), out int migrationNum) && migrationNum > userVersion)
                {
                    string script = File.ReadAllText(file);
                    context.Database.ExecuteSqlCommand(script);
                }
            }
        }
    }
}
