/*
 * Fetches the tags available for Deadline objects on the first read and returns that same list on
 * every later read.
 */
using SolneTec.BusinessLayer.Entities.Lists;

namespace SolneTec.BusinessLayer
{
    public static class DeadlineLogic
    {
        private static TagList _tagList;
        public static TagList DeadlineTags
        {
            get
            {
                if (_tagList == null)
                {
                    _tagList = TagList.GetAvailableTagsForObject("Deadline");
                }
                return _tagList;
            }
        }
    }
}
