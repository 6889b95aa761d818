// Stand-in for the Firebase SDK (Firebase, Firebase.Storage, Firebase.Database): a small working
// replacement over the stand-in server folder (env STUB_SERVER_DIR). Storage reads storage/<path>,
// the database answers the keys of database.json. Offline, both fail.
using System;
using System.IO;
using System.Text.Json;
using System.Threading.Tasks;
using UnityEngine;

namespace Firebase
{
	public enum DependencyStatus { Available, UnavailableDisabled, UnavailableInvalid, UnavailableMissing, UnavailablePermission, UnavailableUpdaterequired, UnavailableUpdating, UnavailableOther }

	public class FirebaseException : Exception { public FirebaseException(string message) : base(message) { } }

	public class FirebaseApp
	{
		public static FirebaseApp DefaultInstance { get; } = new FirebaseApp();
		internal string databaseUrl;
		/// <summary>
		/// Always Available in this stub; the real check can report missing or outdated Google Play
		/// services on Android.
		/// </summary>
		public static Task<DependencyStatus> CheckAndFixDependenciesAsync() { return Task.FromResult(DependencyStatus.Available); }
	}
}

namespace Firebase.Unity.Editor
{
	public static class FirebaseEditorExtensions
	{
		public static void SetEditorDatabaseUrl(this FirebaseApp app, string url) { app.databaseUrl = url; }
	}
}

namespace Firebase.Storage
{
	public class FirebaseStorage
	{
		public static FirebaseStorage DefaultInstance { get; } = new FirebaseStorage();
		/// <summary>
		/// url is ignored here, so every reference starts at the storage root; Firebase binds it to
		/// the URL's bucket and path.
		/// </summary>
		public StorageReference GetReferenceFromUrl(string url) { return new StorageReference(""); }
	}

	public class StorageReference
	{
		readonly string path;
		internal StorageReference(string path) { this.path = path; }
		public StorageReference Child(string name) { return new StorageReference(path == "" ? name : path + "/" + name); }

		public Task<byte[]> GetBytesAsync(long maxDownloadSizeBytes)
		{
			var file = Path.Combine(StubServer.Dir, "storage", path);
			if (!StubServer.Online) return Task.FromException<byte[]>(new FirebaseException("Network unreachable: " + path));
			if (!File.Exists(file)) return Task.FromException<byte[]>(new FirebaseException("Object does not exist at location: " + path));
			if (new FileInfo(file).Length > maxDownloadSizeBytes) return Task.FromException<byte[]>(new FirebaseException("Object is larger than " + maxDownloadSizeBytes + " bytes: " + path));
			return Task.FromResult(File.ReadAllBytes(file));
		}
	}
}

namespace Firebase.Database
{
	public class FirebaseDatabase
	{
		public static FirebaseDatabase DefaultInstance { get; } = new FirebaseDatabase();
		public DatabaseReference GetReference(string path) { return new DatabaseReference(path); }
	}

	public class DatabaseReference
	{
		readonly string key;
		internal DatabaseReference(string key) { this.key = key; }

		/// <summary>
		/// The whole path is looked up as one top-level key, so a/b is not followed into children
		/// as Firebase does.
		/// </summary>
		public Task<DataSnapshot> GetValueAsync()
		{
			if (!StubServer.Online) return Task.FromException<DataSnapshot>(new FirebaseException("Network unreachable"));
			var file = Path.Combine(StubServer.Dir, "database.json");
			string raw = null;
			if (File.Exists(file))
				using (var doc = JsonDocument.Parse(File.ReadAllText(file)))
					if (doc.RootElement.TryGetProperty(key, out var value)) raw = value.GetRawText();
			return Task.FromResult(new DataSnapshot(raw));
		}
	}

	public class DataSnapshot
	{
		readonly string raw;
		internal DataSnapshot(string raw) { this.raw = raw; }
		public string GetRawJsonValue() { return raw; }
	}
}
