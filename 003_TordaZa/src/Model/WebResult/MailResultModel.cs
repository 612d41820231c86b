/*
 * Declares no members, so serializing it yields an empty JSON object.
 */
using Newtonsoft.Json;
using TordaZa.Model.Base;

namespace TordaZa.Model.WebResult
{
    public class MailResultModel
    {
    }
}
