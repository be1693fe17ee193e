// Missing from the first commit: written from its implementers (008 PasswordManagerService,
// PasswordStrengthMeasurementService; 018 PasswordService) and callers.
using System.Security;

namespace JalvaDor.Contracts.Protection
{
    /// <summary>Remembered passwords, kept encrypted for the user; a null value forgets one.</summary>
    public interface IPasswordManagerService
    {
        SecureString GetPassword(string key);
        bool SetPassword(string key, SecureString value);
    }

    /// <summary>The password dialogs.</summary>
    public interface IPasswordService
    {
        bool ShowCreateOrEditPasswordUI(PasswordCreateParameters parameters);
        bool ShowProvidePasswordUI(PasswordProvideParameters parameters);
        bool ComparePasswords(SecureString first, SecureString second);
    }

    public interface IPasswordStrengthMeasurementService
    {
        PasswordStrength Measure(SecureString password, PasswordStrengthMeasurementParameters parameters);
    }

    /// <summary>Password strength in rising order, as the measurement rates it (threat-level names: High is the weakest accepted).</summary>
    public enum PasswordStrength { Illegal, High, Guarded, Elevated, Critical, Severe }
}
