/*
 * For each queued message of semicolon-separated feed addresses, this job downloads the feeds in
 * parallel, turns each item into a BlogPost, and replaces the whole Posts table with the result.
 * The downloads share one list guarded by a lock. The delete and the inserts share one
 * transaction, so the stored set changes only when both succeed.
 */
using Dapper;
using QuavaTor.Models;
using Microsoft.WindowsAzure.Jobs;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Linq;
using System.ServiceModel.Syndication;
using System.Threading.Tasks;
using System.Xml;

namespace RssAggregationJob
{
    class Program
    {
        
        static void Main()
        {
            var host = new JobHost();
            // The following code ensures that the WebJob will be running continuously
            host.RunAndBlock();
        }

        public static void FetchFeeds(
            [QueueInput] string feeds)
        {
            // Blank addresses, as from a trailing separator, are skipped, so an empty message
            // stores no posts.
            List<string> urls = feeds.Split(';', StringSplitOptions.RemoveEmptyEntries).ToList();
            List<BlogPost> posts = new List<BlogPost>();

            // A failure loading or parsing any feed makes the loop throw, so the database code
            // below is never reached.
            Parallel.ForEach(urls,
            url =>
            {
                using XmlReader reader = XmlReader.Create(url);
                SyndicationFeed feed = SyndicationFeed.Load(reader);
                reader.Close();

                foreach (SyndicationItem item in feed.Items)
                {
                    // List<T> is not safe for concurrent adds, so each add from the parallel
                    // bodies is serialized.
                    lock (posts)
                    {
                        // Content is read through its getter when inserted, so the stored column
                        // holds at most 40 characters plus "..."; PublishedDate keeps only the
                        // date part.
                        posts.Add(new BlogPost
                        {
                            Author = feed.Title.Text,
                            Content = item.Summary?.Text ?? string.Empty,
                            Link = item.Links.FirstOrDefault()?.Uri.ToString(),
                            PublishedDate = item.PublishDate.Date,
                            Title = item.Title?.Text
                        });
                    }
                }
            });
            
            string cnStr = ConfigurationManager.ConnectionStrings["blogpostdb"].ConnectionString;
            using (SqlConnection cn = new SqlConnection(cnStr))
            {
                cn.Open();
                using (SqlTransaction tran = cn.BeginTransaction())
                {
                    cn.Execute("delete from Posts", null, tran);
                    // Dapper runs this insert once per post, newest first.
                    cn.Execute(@"insert into Posts(Title, Content, Link, PublishedDate, Author)
                           values(@Title, @Content, @Link, @PublishedDate, @Author)",
                    posts.OrderByDescending(o => o.PublishedDate),
                    tran); 
                    tran.Commit();
                }
                cn.Close();
            }
            
        }
    }
}
