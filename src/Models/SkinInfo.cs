/*
 * Groups four integer ids: icon, SD and still skins, plus a motion.
 */
namespace PrincessStudioDefinition.Models
{
    public class SkinInfo
    {
        public int icon_skin_id { get; set; }

        public int sd_skin_id { get; set; }

        public int still_skin_id { get; set; }

        public int motion_id { get; set; }
    }
}
