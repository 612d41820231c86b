/*
 * Maps a sign-on check reply whose content holds a link and a relay_state, matched to JSON keys by
 * property name.
 */
namespace TordaZa.Model.WebResult
{
    public class HenngeoneSignonCheckResultModel : ResultAccessStatus
    {
        public HenngeoneSignonCheckConent content { get; set; }
    }

    public class HenngeoneSignonCheckConent
    {
        public string link { get; set; }
        public string relay_state { get; set; }
    }
}
