using FluentValidation;

namespace SailPlayPlugin.App.Validators
{
    /// <summary>
    /// Номер телефона в том виде, в котором его даёт клавиатура: 11 цифр, первая 7
    /// </summary>
    public class PhoneValidator : AbstractValidator<string>
    {
        /// <summary>
        /// Exactly 11 digits starting with 7, with no "+": "79001234567" passes.
        /// </summary>
        public PhoneValidator() => RuleFor(phone => phone).NotEmpty().Matches(@"^7\d{10}$").OverridePropertyName("Phone");
    }
}
