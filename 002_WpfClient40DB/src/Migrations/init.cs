namespace WpfClient40.DB.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("EntityFramework.Migrations", "6.4.4")]
    public partial class init : DbMigration
    {
        public override void Up()
        {
            CreateTable(
                "dbo.HistoryEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        FileId = c.Long(nullable: false),
                        PlayDuration = c.Long(nullable: false),
                        TimeStamp = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MediaEntities", t => t.FileId, cascadeDelete: true)
                .Index(t => t.FileId);
            
            CreateTable(
                "dbo.MediaEntities",
                c => new
                    {
                        FileId = c.Long(nullable: false),
                        Artist = c.String(maxLength: 4000),
                        DisplayTitle = c.String(maxLength: 4000),
                        FileHash = c.String(maxLength: 4000),
                        FileName = c.String(maxLength: 4000),
                        FilePath = c.String(maxLength: 4000),
                        Title = c.String(maxLength: 4000),
                        FileSize = c.Long(nullable: false),
                        Duration = c.Long(),
                        EndTime = c.Long(),
                        FadeOutTime = c.Long(),
                        MusicClimate = c.Long(nullable: false),
                        Volume = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.FileId)
                .ForeignKey("dbo.MusicClimateEntities", t => t.MusicClimate)
                .Index(t => t.MusicClimate);
            
            CreateTable(
                "dbo.MediaToMediaLayerEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        MediaId = c.Long(nullable: false),
                        MediaLayerId = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MediaLayerEntities", t => t.MediaLayerId, cascadeDelete: true)
                .ForeignKey("dbo.MediaEntities", t => t.MediaId, cascadeDelete: true)
                .Index(t => t.MediaId)
                .Index(t => t.MediaLayerId);
            
            CreateTable(
                "dbo.MediaLayerEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Priority = c.Long(),
                        Volume = c.Long(),
                        StartHour = c.Long(),
                        StartMinute = c.Long(),
                        StopHour = c.Long(nullable: false),
                        StopMinute = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.MediaToPlaylistEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        MediaId = c.Long(nullable: false),
                        PlaylistId = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.PlaylistEntities", t => t.PlaylistId, cascadeDelete: true)
                .ForeignKey("dbo.MediaEntities", t => t.MediaId, cascadeDelete: true)
                .Index(t => t.MediaId)
                .Index(t => t.PlaylistId);
            
            CreateTable(
                "dbo.PlaylistEntities",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        Name = c.String(maxLength: 4000),
                        Priority = c.Long(),
                        Sequence = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.MessageLayerEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Priority = c.Long(),
                        DisplayHours = c.Long(),
                        MediaId = c.Long(nullable: false),
                        MessageMaxCount = c.Long(),
                        StartHour = c.Long(),
                        StartMinute = c.Long(),
                        StopHour = c.Long(nullable: false),
                        StopMinute = c.Long(nullable: false),
                        Volume = c.Long(),
                    })
                .PrimaryKey(t => t.Id)
                .ForeignKey("dbo.MediaEntities", t => t.MediaId, cascadeDelete: true)
                .Index(t => t.MediaId);
            
            CreateTable(
                "dbo.MusicClimateEntities",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        Description = c.String(maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.LikeQueueEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        FileId = c.Long(nullable: false),
                        User = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.PlayDayEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        PlayId = c.Long(nullable: false),
                        PlayMonth = c.Long(nullable: false),
                        PlayYear = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.PopupMessageEntities",
                c => new
                    {
                        MessageId = c.Long(nullable: false),
                        Text = c.String(maxLength: 4000),
                        TimeOut = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.MessageId);
            
            CreateTable(
                "dbo.SchemaInfoEntities",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        LastModified = c.DateTime(nullable: false),
                        SchemaId = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.SpecialLayerEntities",
                c => new
                    {
                        Id = c.Long(nullable: false),
                        Name = c.String(nullable: false, maxLength: 4000),
                    })
                .PrimaryKey(t => t.Id);
            
            CreateTable(
                "dbo.VolumeLayerEntities",
                c => new
                    {
                        Id = c.Long(nullable: false, identity: true),
                        Priority = c.Long(nullable: false),
                        MaxVolume = c.Long(nullable: false),
                        MinVolume = c.Long(nullable: false),
                    })
                .PrimaryKey(t => t.Id);
            
        }
        
        public override void Down()
        {
            DropForeignKey("dbo.MediaEntities", "MusicClimate", "dbo.MusicClimateEntities");
            DropForeignKey("dbo.MessageLayerEntities", "MediaId", "dbo.MediaEntities");
            DropForeignKey("dbo.MediaToPlaylistEntities", "MediaId", "dbo.MediaEntities");
            DropForeignKey("dbo.MediaToPlaylistEntities", "PlaylistId", "dbo.PlaylistEntities");
            DropForeignKey("dbo.MediaToMediaLayerEntities", "MediaId", "dbo.MediaEntities");
            DropForeignKey("dbo.MediaToMediaLayerEntities", "MediaLayerId", "dbo.MediaLayerEntities");
            DropForeignKey("dbo.HistoryEntities", "FileId", "dbo.MediaEntities");
            DropIndex("dbo.MessageLayerEntities", new[] { "MediaId" });
            DropIndex("dbo.MediaToPlaylistEntities", new[] { "PlaylistId" });
            DropIndex("dbo.MediaToPlaylistEntities", new[] { "MediaId" });
            DropIndex("dbo.MediaToMediaLayerEntities", new[] { "MediaLayerId" });
            DropIndex("dbo.MediaToMediaLayerEntities", new[] { "MediaId" });
            DropIndex("dbo.MediaEntities", new[] { "MusicClimate" });
            DropIndex("dbo.HistoryEntities", new[] { "FileId" });
            DropTable("dbo.VolumeLayerEntities");
            DropTable("dbo.SpecialLayerEntities");
            DropTable("dbo.SchemaInfoEntities");
            DropTable("dbo.PopupMessageEntities");
            DropTable("dbo.PlayDayEntities");
            DropTable("dbo.LikeQueueEntities");
            DropTable("dbo.MusicClimateEntities");
            DropTable("dbo.MessageLayerEntities");
            DropTable("dbo.PlaylistEntities");
            DropTable("dbo.MediaToPlaylistEntities");
            DropTable("dbo.MediaLayerEntities");
            DropTable("dbo.MediaToMediaLayerEntities");
            DropTable("dbo.MediaEntities");
            DropTable("dbo.HistoryEntities");
        }
    }
}
