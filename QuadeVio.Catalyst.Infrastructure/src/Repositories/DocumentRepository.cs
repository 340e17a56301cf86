/*
 * Keeps downloadable documents and folders in a Realm database opened with the configuration
 * captured at construction, and tracks which of them need downloading again. GetDirty lists
 * documents whose LatestVersionDownloaded is false. MarkDocumentAsDirty and
 * MarkDocumentAsDownloaded change one document through its own methods, and ResetDocuments marks
 * every stored document dirty. Primary keys are strings, so Guid ids are converted before each
 * lookup.
 */
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using QuadeVio.Catalyst.RealmDomain;
using QuadeVio.Catalyst.Infrastructure.V1.Bootstrap;
using QuadeVio.Catalyst.Infrastructure.Databases;
using Serilog;

namespace QuadeVio.Catalyst.Infrastructure.Repositories
{
    public class DocumentRepository
    {
        private RealmConfiguration config;

        public DocumentRepository()
        {
            config = CatalystDB.Instance.Config;
        }

        public Document GetById(Guid id)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                // Guid.ToString() gives lowercase hex in hyphenated 8-4-4-4-12 groups, so stored
                // keys must use that form or Find returns null.
                return realm.Find<Document>(id.ToString());
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error retrieving document");
            }

            return null;
        }

        public IList<Document> GetDocuments(Guid studentCaseId, Guid? parentId = null)
        {
            try
            {
                var realm = Realm.GetInstance(config);
                var studentId = studentCaseId.ToString();

                // With no parent, every document of the case with SendToDevice set is returned,
                // whatever its ParentId, with folders before files.
                if(parentId == null)
                {
                    List<Document> folders = new List<Document>();
                    var all = realm.All<Document>().Where(x => x.StudentCaseId == studentId && x.SendToDevice == true).ToList();
                    var folderList = all.Where(x => x.IsFolder == true).ToList();
                    var files = all.Where(x => x.IsFolder == false).ToList();

                    // For example, documents stored as file A, folder B, file C come out as B, A,
                    // C. Each group keeps the order Realm returned.
                    var result = folders.Concat(folderList).Concat(files).ToList();
                    return result;
                }

                var parent = parentId.Value.ToString();
                var studnetCaseIdStr = studentCaseId.ToString();
                // This returns only direct children of the parent. Sorting IsFolder descending
                // puts true before false, so folders come first.
                var sorted = realm.All<Document>().Where(x => x.StudentCaseId == studnetCaseIdStr && x.SendToDevice == true && x.ParentId == parent).OrderByDescending(x => x.IsFolder);

                return sorted.ToList();
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error getting dirty documents");
            }

            // A logged failure still yields an empty list rather than null.
            return new List<Document>();
        }

        public IList<Document> GetDirty()
        {
            try
            {
                var realm = Realm.GetInstance(config);
                // The list holds live objects from an instance left open.
                return realm.All<Document>().Where(x => x.LatestVersionDownloaded == false).ToList();
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error getting dirty documents");
            }

            return new List<Document>();
        }

        public int RealmCount()
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    return realm.All<Document>().Count();
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error getting document count");
            }

            return 0;
        }

        public void Delete(Document document)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        realm.Remove(document);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error removing document");
            }
        }

        public void ResetDocuments()
        {
            using (var realm = Realm.GetInstance(config))
            {
                // ToList takes a fixed snapshot before the loop. Each MarkDocumentAsDirty call
                // opens its own instance and commits its own write, so a failing document is
                // logged and the rest are still marked. An error opening this outer instance is
                // not caught.
                var all = realm.All<Document>().ToList();
                foreach (var document in all)
                {
                    MarkDocumentAsDirty(document.DocumentIdGuid);
                }
            }

        }

        public void MarkDocumentAsDirty(Guid documentId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var document = realm.Find<Document>(documentId.ToString());
                    // An unknown id is skipped silently, with nothing logged.
                    if (document != null)
                    {
                        // MarkAsDirty changes a stored object, so it must run inside a write
                        // transaction.
                        realm.Write(() =>
                        {
                            document.MarkAsDirty();
                        });
                    }
                }
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error marking document as dirty");
            }
        }

        public void MarkDocumentAsDownloaded(Guid documentId)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    var document = realm.Find<Document>(documentId.ToString());
                    if (document != null)
                    {
                        realm.Write(() =>
                        {
                            document.MarkAsDownloaded();
                        });
                    }
                }
            }
            catch(Exception ex)
            {
				Log.Error(ex, "Error marking document as downloaded");
            }
        }

        public void Save(Document document)
        {
            try
            {
                using (var realm = Realm.GetInstance(config))
                {
                    realm.Write(() =>
                    {
                        // Add with update set to true replaces any stored document with the same
                        // primary key.
                        realm.Add(document, true);
                    });
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error saving document");
            }
        }
    }
}
