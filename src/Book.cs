/*
 * Serializable value type for one book: IDs, sort position, name, version, image order and blocked
 * images. Equals compares every scalar field and imagesOrder element by element, but not
 * blockedImages. The hash uses only bookID, which stays consistent because equal books always
 * share an ID.
 */
using System;

[Serializable]
public struct Book
{
    public int bookID;
    public int sortOrder;
    public string bookName;
    public int bookVersion;

    public int[] imagesOrder;
    public int[] blockedImages;

    public override bool Equals(Object obj)
    {
        if (obj == null || !this.GetType().Equals(obj.GetType()))
        {
            return false;
        }

        Book other = (Book)obj;
        if (this.bookID != other.bookID ||
            this.sortOrder != other.sortOrder ||
            this.bookName != other.bookName ||
            this.bookVersion != other.bookVersion ||
            this.imagesOrder.Length != other.imagesOrder.Length)
        {
            return false;
        }

        for (int i = 0; i < this.imagesOrder.Length; i++)
        {
            if (this.imagesOrder[i] != other.imagesOrder[i])
            {
                return false;
            }
        }

        return true;
    }

    public override int GetHashCode()
    {
        return bookID.GetHashCode();
    }
}
