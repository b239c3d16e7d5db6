/*
 * Plain data for one event: count, text, ids, image, visibility.
 */
namespace Prime31
{
	public class GPGEvent
	{
		public long count;

		public string eventDescription;

		public string eventId;

		public string imageUrl;

		public string name;

		public bool visible;
	}
}
