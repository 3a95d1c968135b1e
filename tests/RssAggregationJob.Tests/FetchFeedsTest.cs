/*
 * Writes two RSS files to the working directory, runs Program.FetchFeeds over their
 * semicolon-separated names, and reads the Posts table back from posts.db through Dapper. A second
 * run naming a missing file must throw and leave the stored rows unchanged.
 */
using Dapper;
using Microsoft.Data.Sqlite;
using System;
using System.IO;
using Xunit;

namespace RssAggregationJob.Tests
{
    public class FetchFeedsTest
    {
        static string Feed(string author, string items)
        {
            // The author name doubles as the file name, so each feed source is a local path.
            File.WriteAllText(author, $"<rss version='2.0'><channel><title>{author}</title>{items}</channel></rss>");
            return author;
        }

        static string Item(string title, int day, string summary) =>
            $"<item><title>{title}</title><link>http://x/{title}</link><description>{summary}</description>" +
            $"<pubDate>{new DateTime(2026, 6, day):R}</pubDate></item>";

        [Fact]
        public void StoresAllPostsNewestFirstAndKeepsThemWhenAFeedFails()
        {
            var db = new SqliteConnection("Data Source=posts.db");
            // Dropping the table first makes every run start from an empty Posts table.
            db.Execute("drop table if exists Posts;" + File.ReadAllText("Posts.sql"));
            string feeds = Feed("Ann", Item("a1", 1, "short") + Item("a3", 3, new string('x', 50))) + ";" +
                Feed("Bob", Item("b2", 2, "mid") + "<item><title>b0</title></item><item><link>http://x/s</link><description>solo</description></item>");
            const string select = "select ifnull(Title, '-') || ' ' || Author || ' ' || Content from Posts";

            Program.FetchFeeds(feeds);
            var stored = db.Query<string>(select);
            // Dated posts come newest first, undated ones last; the 50-character summary is
            // expected cut to 40 characters plus "...".
            Assert.Equal(new[] { "a3 Ann " + new string('x', 40) + "...", "b2 Bob mid...", "a1 Ann short...", "b0 Bob ...", "- Bob solo..." }, stored);

            Assert.Throws<AggregateException>(() => Program.FetchFeeds("Ann;missing.xml"));
            // The failed run must neither add nor remove rows.
            Assert.Equal(stored, db.Query<string>(select));
        }
    }
}
