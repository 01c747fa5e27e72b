namespace JSON.GTA.Plugins.Verification
{
    /// <summary>
    /// Contract for checking whether an object is valid; true means valid and false means invalid.
    /// </summary>
    public interface IVerifyProvider
    {
        /// <summary>
        /// Verify the specified object.
        /// </summary>
        /// <param name="verifyObj">Verify obj.</param>
        /// true - Valid
        /// false - Invalid
        bool Verify(object verifyObj);
    }
}
