/*
 * Carries an operation's result state, an optional message and a field-to-messages error map.
 * Response<TModel> wraps one of these together with a model. Static factories build success
 * results, which use resource messages, and failure results, which use a state, a message or a
 * validator's errors. Message and State are computed when read: errors can turn a Valid state into
 * BadRequest, and an empty message falls back to the joined errors and then to a fixed text for
 * the state. Implicit conversions let either type be returned where the other is expected.
 */
using IxdaLor.ERP.Core.Resources;
using IxdaLor.ERP.Core.Validations;

namespace IxdaLor.ERP.Core.Shared
{
    public struct Response
    {
        private string _message;
        private ResponseState _state;

        public static Response Success(string message) => new Response(ResponseState.Valid, message);

        public static Response SuccessCreate() => new Response(ResponseState.Valid, Messages.SuccessCreate);

        public static Response SuccessEdit() => new Response(ResponseState.Valid, Messages.SuccessEdit);

        public static Response SuccessDelete() => new Response(ResponseState.Valid, Messages.SuccessDelete);

        public static Response Fail(string message) => new Response(ResponseState.BadRequest, message);

        /// <summary>
        /// With no message, Message falls back to the joined error texts, or else to the state's
        /// fixed text.
        /// </summary>
        public static Response Fail(ResponseState state) => new Response(state, null);

        public static Response Fail(ResponseState state, string message) => new Response(state, message);

        /// <summary>
        /// The errors argument is cast to Dictionary, so any other IDictionary implementation
        /// throws InvalidCastException.
        /// </summary>
        public static Response Fail(ResponseState state, string message, IDictionary<string, string[]> errors) => new Response(state, message, (Dictionary<string, string[]>)errors);

        public static Response Fail(SharesValidation validator, ResponseState state = ResponseState.BadRequest) => new Response(validator.Errors, state);

        /// <summary>
        /// Fail returns a plain Response here, and the implicit operator wraps it with a default
        /// model.
        /// </summary>
        public static Response<TModel> Fail<TModel>(ResponseState state, string message = null) => Fail(state, message);

        /// <summary>
        /// The same result typed for a method that returns a model; the model is left default.
        /// </summary>
        public Response<TModel> To<TModel>() => new Response<TModel>(this);

        public static Response<TModel> Success<TModel>(TModel model, string message)
        {
            var response = Response.Success(message);

            return new Response<TModel>(model, response);
        }

        /// <summary>
        /// No message is given, so Message reports the Valid state's fixed text unless errors
        /// exist.
        /// </summary>
        public static Response<TModel> Success<TModel>(TModel model)
        {
            var response = Response.Success(default);

            return new Response<TModel>(model, response);
        }

        public static Response<TModel> SuccessCreate<TModel>(TModel model)
        {
            var response = Response.SuccessCreate();

            return new Response<TModel>(model, response);
        }

        public static Response<TModel> SuccessEdit<TModel>(TModel model)
        {
            var response = Response.SuccessEdit();

            return new Response<TModel>(model, response);
        }

        public static Response<TModel> SuccessDelete<TModel>(TModel model)
        {
            var response = Response.SuccessDelete();

            return new Response<TModel>(model, response);
        }

        /// <summary>
        /// Starting with an empty dictionary keeps Errors non-null, so the State check finds zero
        /// keys.
        /// </summary>
        private Response(ResponseState state, string message)
        {
            Errors = new Dictionary<string, string[]>();

            _state = state;
            _message = message;
        }

        private Response(ResponseState state, string message, Dictionary<string, string[]> errors)
        {
            Errors = errors;
            _state = state;
            _message = message;
        }

        private Response(Dictionary<string, string[]> errors, ResponseState state)
        {
            Errors = errors;

            _message = null;
            _state = state;
        }

        /// <summary>
        /// The order is the explicit message, then every error text joined with newlines, then the
        /// state's text. For example, errors {A: [x, y]} with no message give "x\ny". A default
        /// struct has null Errors, which the null check handles.
        /// </summary>
        public string Message
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(_message))
                    return _message;

                var errors = Errors == null ? string.Empty : string.Join("\n", Errors.SelectMany(e => e.Value));

                if (!string.IsNullOrWhiteSpace(errors))
                    return errors;

                return TranslateState(_state);
            }
            private set => _message = value;
        }

        public bool IsValid => State == ResponseState.Valid;

        /// <summary>
        /// A Valid state with at least one error key is reported as BadRequest. For example,
        /// Fail(validator, ResponseState.Valid) with errors gives BadRequest and IsValid is false.
        /// </summary>
        public ResponseState State
        {
            private set => _state = value;
            get
            {
                return _state == ResponseState.Valid && Errors?.Keys.Count > 0
                    ? ResponseState.BadRequest
                    : _state;
            }
        }

        public Dictionary<string, string[]> Errors { get; private set; }

        /// <summary>
        /// States without a case return an empty string.
        /// </summary>
        private string TranslateState(ResponseState state)
        {
            switch (state)
            {
                case ResponseState.Valid: return "ناجح";
                case ResponseState.BadRequest: return "غير صحيح";
                case ResponseState.NotFound: return "غير موجود";
                case ResponseState.Forbidden: return "ليست لديك الصلاحية لإتمام العملية ";
                case ResponseState.Unauthorized: return "ممنوع ";
                case ResponseState.Unavailable: return "غير متاح";
                case ResponseState.Unacceptable: return "غير مقبول";
                case ResponseState.Conflict: return "تعارض: قيمة مكرّرة على حقل فريد، يُرجى المحاولة مجدداً";
                default: return "";
            }
        }
    }

    public struct Response<TModel>
    {
        /// <summary>
        /// Converting to Response drops the model. Converting back gives a default model.
        /// </summary>
        public static implicit operator Response(Response<TModel> response)
            => response.InnerResponse;

        public static implicit operator Response<TModel>(Response response)
            => new Response<TModel>(response);

        /// <summary>
        /// Only the wrapped status is kept, and Model is left at its default.
        /// </summary>
        public Response(Response response)
        {
            InnerResponse = response;
            Model = default!;
        }

        public Response(TModel model, Response response)
        {
            InnerResponse = response;
            Model = model;
        }

        public static Response<TModel> Fail(ResponseState state, string message = null) => Response.Fail(state, message);

        public static Response<TModel> Success(TModel model, string message = null) => Response.Success(model, message);

        public static Response<TModel> SuccessCreate(TModel model) => Response.SuccessCreate(model);

        public static Response<TModel> SuccessEdit(TModel model) => Response.SuccessEdit(model);

        /// <summary>
        /// All status members below delegate to this wrapped value, so the two types always report
        /// the same state and message.
        /// </summary>
        private Response InnerResponse { get; }

        public TModel Model { get; private set; }
        public string Message => InnerResponse.Message;
        public bool IsValid => InnerResponse.IsValid;
        public ResponseState State => InnerResponse.State;
        public Dictionary<string, string[]> Errors => InnerResponse.Errors;
    }
}
