/*
 * Plain data holder for one phone list entry: an id, a disk name, text exceptTime and two integer
 * counts.
 */
namespace vClientManage.Common
{
    public class phoneList
    {
        /// <summary>
        /// id
        /// </summary>
        public int id { get; set; }
        public string diskName { get; set; }
        public string exceptTime { get; set; }
        public int dayNum { get; set; }
        public int astrolabeNum { get; set; }
    }
}
