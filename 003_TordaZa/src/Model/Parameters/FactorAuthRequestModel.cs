/*
 * Wraps FactorAuthParameters as the request's only member, whose JSON key is its property name,
 * parameters.
 */
namespace TordaZa.Model.Parameters
{
    public class FactorAuthRequestModel
    {
        public FactorAuthParameters parameters { get; set; }
    }
}
