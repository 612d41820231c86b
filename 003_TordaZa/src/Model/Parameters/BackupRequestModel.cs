/*
 * Declares an empty internal type with no fields or members.
 */
namespace TordaZa.Model.Parameters
{
    internal class BackupRequestModel
    {
    }
}
