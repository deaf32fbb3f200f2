/*
 * Adds an algorithm name to the signing settings inherited from TokenSignature.
 */
namespace TokenManagement
{
    public class TokenGeneratorParameters : TokenSignature
    {
        public string SecurityAlg;
    }
}
