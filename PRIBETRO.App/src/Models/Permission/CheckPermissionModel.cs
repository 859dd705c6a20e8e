/*
 * Permission check request with a social security value and a person group id.
 */
namespace PRIBETRO.App.Models.Permission
{
    public class CheckPermissionModel
    {
        public string SocialSecurity { get; set; }
        public long PersonGroupId { get; set; }
    }
}
