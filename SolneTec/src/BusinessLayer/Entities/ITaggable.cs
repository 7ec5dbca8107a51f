using System.Collections.Generic;

namespace SolneTec.BusinessLayer.Entities
{
	/// <summary>
	/// Besides the tag methods, the Tags property gives all tags as one comma-separated string, and
	/// it can be set as well.
	/// </summary>
	public interface ITaggable
	{
		/// <summary>
		/// Add a tag to an object.
		/// </summary>
		/// <param name="tag">Tag to add</param>
		void AddTag(Tag tag);

		/// <summary>
		/// Remove a tag to an object.
		/// </summary>
		/// <param name="tag">Tag to remove</param>
		void RemoveTag(Tag tag);

		/// <summary>
		/// Get all tags of an object.
		/// </summary>
		/// <returns></returns>
		ICollection<Tag> GetAllTags();

		/// <summary>
		/// Checks if an object contains a tag.
		/// </summary>
		/// <param name="tag">tag to check</param>
		/// <returns>True if the object uses the tag</returns>
		bool ContainsTag(Tag tag);

		/// <summary>
		/// All tags comma-separated
		/// </summary>
		string Tags { get; set; }
	}
}
