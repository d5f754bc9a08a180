/*
 * Carries the current password and a new password entered twice.
 */
namespace OrbiterApp.Models
{
    public class PasswordChangeRequest
    {
        public string OldPassword { get; set; }
        public string NewPassword1 { get; set; }
        public string NewPassword2 { get; set; }
    }
}
