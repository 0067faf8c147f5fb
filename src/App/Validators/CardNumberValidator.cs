/*
 * Checks that a card number is one to ten digits.
 */
using FluentValidation;

namespace SailPlayPlugin.App.Validators
{
    /// <summary>
    /// Номер карты: до 10 цифр
    /// </summary>
    public class CardNumberValidator : AbstractValidator<string>
    {
        /// <summary>
        /// "" fails NotEmpty; "12345678901" has eleven digits and fails the pattern.
        /// </summary>
        public CardNumberValidator() => RuleFor(cardNumber => cardNumber).NotEmpty().Matches(@"^\d{1,10}$").OverridePropertyName("CardNumber");
    }
}
