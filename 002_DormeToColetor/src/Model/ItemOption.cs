/*
 * Plain selectable option with a title, a description and first or last flags, probably for
 * styling the ends of a list.
 */
using DormeTo.Coletor.Helpers;

namespace DormeTo.Coletor.Model
{
    public class ItemOption : Base
    {
        public string Title { get; set; }

        public string Description { get; set; }

        private bool _isFirst;

        public bool IsFirst
        {
            get { return this._isFirst; }
            set { SetProperty(ref this._isFirst, value); }
        }

        private bool _isLast;

        public bool IsLast
        {
            get { return this._isLast; }
            set { SetProperty(ref this._isLast, value); }
        }

		/// <summary>
		/// Factory that sets Identifier from id. The description defaults to an empty string when
		/// none is given.
		/// </summary>
		public static ItemOption SetItem(string id, string title, string description = "")
        {
            return new ItemOption
            {
				Identifier = id,
                Title = title,
                Description = description
            };
        }
    }
}
