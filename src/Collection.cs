/*
 * Serializable value type for a collection of books with its preview path. Equals compares the
 * scalar fields, then each pair of books in order through Book.Equals. The hash uses only
 * collectionID, so equal collections hash alike.
 */
using System;

[Serializable]
public struct Collection
{
    public int collectionID;
    public int sortOrder;
	public string collectionName;
	public string previewPath;
	public Book[] booksArray;

	public override bool Equals(Object obj)
    {
		if (obj == null || !this.GetType().Equals(obj.GetType()))
		{
			return false;
		}

		Collection other = (Collection)obj;
		if (this.collectionID != other.collectionID ||
			this.sortOrder != other.sortOrder ||
			this.collectionName != other.collectionName ||
			this.previewPath != other.previewPath ||
			this.booksArray.Length != other.booksArray.Length)
		{
			return false;
		}

		for (int i = 0; i < booksArray.Length; i++)
		{
			if (!this.booksArray[i].Equals(other.booksArray[i]))
				return false;
		}

		return true;
	}

	public override int GetHashCode()
	{
		return collectionID.GetHashCode();
	}
}
