/*
 * Holds the settings of a REST call step: method, URL parameter, authorization profile, request
 * and response content types, headers, body, timeout and retry count. Validation checks only the
 * URL and the two counts.
 */
using System.Collections.Generic;
using System;
using Newtonsoft.Json;
using Pelvevan.Core;
using Pelvevan.Models.PelvevanModels;

namespace Pelvevan.Models.Actions;

/// <summary>
/// Calls a web service (REST) and gives its response as variables.
/// </summary>
public class WebServiceAction : BaseAction
{
    public WebServiceAction()
    {
        DisplayName = "Web Service";
    }

    public string AuthorizationProfileId { get; set; }
    public WebServiceMethods Method { get; set; }
    /// <summary>
    /// The URL to call.
    /// </summary>
    public PelvevanParameter Navigation { get; set; } = new();
    public RequestContentType RequestContentType { get; set; }
    public ResponseContentType ResponseContentType { get; set; }
    public PelvevanParameters HeaderParameters { get; set; } = new();
    public PelvevanParameters Body { get; set; } = new();
    /// <summary>
    /// Timeout in seconds.
    /// </summary>
    public int TimeoutDelay { get; set; } = 100;
    public int NumberOfRetryOnFail { get; set; }

    /// <summary>
    /// Built from every value of the enum on each read. JsonIgnore keeps this list out of the
    /// stored action.
    /// </summary>
    [JsonIgnore]
    public IEnumerable<RequestContentType> SupportedRequestContentTypes => Enum.GetValues<RequestContentType>();
    [JsonIgnore]
    public IEnumerable<ResponseContentType> SupportedResponseContentTypes => Enum.GetValues<ResponseContentType>();

    protected override void ValidateAction(List<Error> errors)
    {
        if (IsEmpty(Navigation))
        {
            AddError(errors, ErrorType.Error, "No URL is given.");
        }

        // Zero passes for both, so a timeout of 0 or 0 retries is accepted. Either value being
        // negative gives the same single error.
        if (TimeoutDelay < 0 || NumberOfRetryOnFail < 0)
        {
            AddError(errors, ErrorType.Error, "Timeout and retries cannot be negative.");
        }
    }
}
