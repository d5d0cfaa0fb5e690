namespace IxdaLor.ERP.Core.Shared.Common
{
    /// <summary>
    /// Response factories for callers that import them with <c>using static</c>.
    /// </summary>
    public static class ResponseTools
    {
        public static Response Fail(ResponseState state, string message) => Response.Fail(state, message);

        /// <summary>
        /// The typed Fail carries no model, so a method with a typed result can return a failure
        /// from just a state and a message.
        /// </summary>
        public static Response<TModel> Fail<TModel>(ResponseState state, string message) => Response.Fail(state, message);

        public static Response<TModel> Success<TModel>(TModel model) => Response.Success(model);

        public static Response<TModel> Success<TModel>(TModel model, string message) => Response.Success(model, message);

        public static Response<TModel> SuccessCreate<TModel>(TModel model) => Response.SuccessCreate(model);
    }
}
