/*
 * Opens an Entity Framework context over a SQLite database and exposes one DbSet per table. The
 * first context created in the process runs the embedded Schema.sql script, guarded by a static
 * lock and flag, so later contexts skip it. OnModelCreating then declares the one-to-many links
 * between media, layers, playlists, history and music climates.
 */
using System.Data.Entity;
using System.IO;
using WpfClient40.DB.Entities;

namespace WpfClient40.DB
{
    public class MediaSyncDbContext : DbContext
    {
        /// <summary>
        /// Static, so they are shared by every context instance in the AppDomain; schemaReady is
        /// only set after the script succeeds, so a failing script is retried by the next
        /// construction.
        /// </summary>
        private static readonly object schemaLock = new object();
        private static bool schemaReady;

        /// <summary>
        /// The SQLite provider cannot create a database, so EF's initializer is off and the
        /// shipped Schema.sql creates the tables that are missing.
        /// </summary>
        static MediaSyncDbContext()
        {
            // Passing null turns off EF's database initialization for this context type entirely.
            Database.SetInitializer<MediaSyncDbContext>(null);
        }

        public MediaSyncDbContext()
            : base("MSConnectionString")
        {
            Configuration.LazyLoadingEnabled = true;

            // Without the lock, two contexts built at the same time on different threads could
            // both see schemaReady false and run the script twice.
            lock (schemaLock)
            {
                if (!schemaReady)
                {
                    // If the resource name does not match an embedded resource,
                    // GetManifestResourceStream returns null and the StreamReader constructor
                    // throws ArgumentNullException.
                    using (var reader = new StreamReader(typeof(MediaSyncDbContext).Assembly.GetManifestResourceStream("WpfClient40.DB.Schema.sql")))
                    {
                        // The whole script is sent as one command, and DoNotEnsureTransaction
                        // keeps EF from wrapping it in a transaction.
                        Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, reader.ReadToEnd());
                    }
                    schemaReady = true;
                }
            }
        }

        public DbSet<HistoryEntity> HistoryEntities { get; set; }
        public DbSet<LikeQueueEntity> LikeQueueEntities { get; set; }
        public DbSet<MediaEntity> MediaEntities { get; set; }
        public DbSet<MediaLayerEntity> MediaLayerEntities { get; set; }
        public DbSet<MediaToMediaLayerEntity> MediaToMediaLayerEntities { get; set; }
        public DbSet<MediaToPlaylistEntity> MediaToPlaylistEntities { get; set; }
        public DbSet<MessageLayerEntity> MessageLayerEntities { get; set; }
        public DbSet<MusicClimateEntity> MusicClimateEntities { get; set; }
        public DbSet<PlayDayEntity> PlayDayEntities { get; set; }
        public DbSet<PlaylistEntity> PlaylistEntities { get; set; }
        public DbSet<PopupMessageEntity> PopupMessageEntities { get; set; }
        public DbSet<SchemaInfoEntity> SchemaInfoEntities { get; set; }
        public DbSet<SpecialLayerEntity> SpecialLayerEntities { get; set; }
        public DbSet<VolumeLayerEntity> VolumeLayerEntities { get; set; }

        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // No HasForeignKey here, so EF's naming conventions choose the history table's key
            // column.
            modelBuilder.Entity<MediaEntity>()
                .HasMany(e => e.HistoryEntities)
                .WithRequired(e => e.MediaEntity);

            modelBuilder.Entity<MediaEntity>()
                .HasMany(e => e.MediaToMediaLayerEntities)
                .WithRequired(e => e.MediaEntity)
                .HasForeignKey(e => e.MediaId);

            modelBuilder.Entity<MediaEntity>()
                .HasMany(e => e.MediaToPlaylistEntities)
                .WithRequired(e => e.MediaEntity)
                .HasForeignKey(e => e.MediaId);

            modelBuilder.Entity<MediaEntity>()
                .HasMany(e => e.MessageLayerEntities)
                .WithRequired(e => e.MediaEntity)
                .HasForeignKey(e => e.MediaId);

            modelBuilder.Entity<MediaLayerEntity>()
                .HasMany(e => e.MediaToMediaLayerEntities)
                .WithRequired(e => e.MediaLayerEntity)
                .HasForeignKey(e => e.MediaLayerId);

            // WithOptional lets a media row have a null MusicClimate, meaning it belongs to no
            // climate.
            modelBuilder.Entity<MusicClimateEntity>()
                .HasMany(e => e.MediaEntities)
                .WithOptional(e => e.MusicClimateEntity)
                .HasForeignKey(e => e.MusicClimate);

            modelBuilder.Entity<PlaylistEntity>()
                .HasMany(e => e.MediaToPlaylistEntities)
                .WithRequired(e => e.PlaylistEntity)
                .HasForeignKey(e => e.PlaylistId);
        }
    }
}
