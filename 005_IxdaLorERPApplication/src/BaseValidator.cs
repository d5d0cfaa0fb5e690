/*
 * Empty abstract FluentValidation base that subclasses extend to declare rules for T.
 */
using FluentValidation;

public abstract class BaseValidator<T> : AbstractValidator<T>
{
    protected BaseValidator()
    {

    }
}
