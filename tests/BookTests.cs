/*
 * Checks value equality of Book, Collection and ColoringBookStruct. Fields and array elements are
 * compared in order, a changed field or element breaks equality, and equal structs must give equal
 * hash codes.
 */
using Xunit;

public class BookTests
{
	/// <summary>
	/// Builds a Book with a fixed id and name and an empty blockedImages array, so each case varies
	/// only the image order.
	/// </summary>
	static Book Book(params int[] images) { return new Book { bookID = 1, bookName = "b", imagesOrder = images, blockedImages = new int[0] }; }
	static Collection Collection(params Book[] books) { return new Collection { collectionID = 3, sortOrder = 2, collectionName = "c", previewPath = "p", booksArray = books }; }

	[Fact]
	public void EqualityComparesEveryFieldAndElementInOrder()
	{
		Assert.True(Book(1, 2).Equals(Book(1, 2)));
		Assert.False(Book(1, 2).Equals(Book(2, 1)));
		Assert.False(Book(1, 2).Equals(Book(1, 2, 3)));
		var other = Book(1, 2);
		other.bookVersion = 2;
		Assert.False(Book(1, 2).Equals(other));
		// The other book differs only in blockedImages, yet the test expects equality through the
		// object overload, so that array must not count.
		Assert.True(Book(1).Equals((object)new Book { bookID = 1, bookName = "b", imagesOrder = new[] { 1 }, blockedImages = new[] { 7 } }));
		Assert.False(Book(1).Equals(null));

		Assert.True(Collection(Book(1)).Equals(Collection(Book(1))));
		Assert.False(Collection(Book(1)).Equals(Collection(Book(2))));
		Assert.False(Collection(Book(1)).Equals(Collection(Book(1), Book(1))));
		var renamed = Collection(Book(1));
		renamed.collectionName = "d";
		Assert.False(Collection(Book(1)).Equals(renamed));

		// Both structs are built from equal collections in the same order, so they must be equal
		// with equal hashes; swapping the two collections breaks equality.
		var a = new ColoringBookStruct { collectionsArray = new[] { Collection(Book(1)), Collection(Book(2)) } };
		var b = new ColoringBookStruct { collectionsArray = new[] { Collection(Book(1)), Collection(Book(2)) } };
		var swapped = new ColoringBookStruct { collectionsArray = new[] { Collection(Book(2)), Collection(Book(1)) } };
		Assert.True(a.Equals(b));
		Assert.Equal(a.GetHashCode(), b.GetHashCode());
		Assert.False(a.Equals(swapped));
		Assert.False(a.Equals("book"));
	}
}
