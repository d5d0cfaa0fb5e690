/*
 * Checks Response failure states and messages, failures built from a SharesValidation's errors,
 * and the typed Response<T> with its conversions to and from the plain Response.
 */
using IxdaLor.ERP.Core.Shared;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Tests.Core;

public class ResponseTests
{
    [Fact]
    public void Failure_keeps_its_state_and_falls_back_to_the_state_text()
    {
        var withText = Response.Fail(ResponseState.NotFound, "no such invoice");
        var bare = Response.Fail(ResponseState.Forbidden);

        Assert.False(withText.IsValid);
        Assert.Equal(ResponseState.NotFound, withText.State);
        Assert.Equal("no such invoice", withText.Message);
        Assert.Equal(ResponseState.Forbidden, bare.State);
        // With no text given, the message falls back to a text for the state.
        Assert.False(string.IsNullOrWhiteSpace(bare.Message));
        // A failure with only a message defaults to BadRequest.
        Assert.Equal(ResponseState.BadRequest, Response.Fail("bad").State);
    }

    [Fact]
    public async Task Validator_errors_fail_the_response_and_become_its_message()
    {
        var validator = new SharesValidation();
        await validator.IsRequired("", "Name", "الاسم");
        await validator.MoreThanZero(0, "Price", "السعر");

        // Failing from a validator copies its errors keyed by field and sets BadRequest.
        var response = Response.Fail(validator);

        Assert.False(response.IsValid);
        Assert.Equal(ResponseState.BadRequest, response.State);
        Assert.Equal(new[] { "Name", "Price" }, response.Errors.Keys.OrderBy(k => k));
        // The message holds one line per error, joined by newlines.
        Assert.Equal(2, response.Message.Split('\n').Length);
    }

    [Fact]
    public void Typed_response_carries_its_model_and_converts_both_ways()
    {
        Response<int> success = Response.Success(42);
        Response<int> failure = Response.Fail(ResponseState.Conflict, "duplicate");
        // A typed response converts implicitly to the plain one and keeps IsValid.
        Response plain = success;

        Assert.True(success.IsValid);
        Assert.Equal(42, success.Model);
        Assert.True(plain.IsValid);
        Assert.Equal(ResponseState.Conflict, failure.State);
        // A failed typed response carries default(T) as its model.
        Assert.Equal(default, failure.Model);
        Assert.Equal("duplicate", failure.Message);
    }
}
