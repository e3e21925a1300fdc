/*
 * Sets up Entity Framework migrations for MediaSyncDbContext, with automatic migrations turned off
 * and a seed step that adds no data.
 */
namespace WpfClient40.DB.Migrations
{
    using System.Data.Entity;
    using System.Data.Entity.Migrations;

    internal sealed class Configuration : DbMigrationsConfiguration<MediaSyncDbContext>
    {
        public Configuration()
        {
            // Model changes need an explicit migration class before the database can be updated.
            AutomaticMigrationsEnabled = false;
        }

        protected override void Seed(MediaSyncDbContext context)
        {
        }
    }
}
