/*
 * Defines chat action kinds and two internal request interfaces. None is ChatAction's zero
 * default. IAIRequest inherits IAIAuth, so every request exposes a read-only correlation id,
 * referring URL and user name alongside a settable UI value.
 */
using EPiServer.DataAnnotations;
using Talrinix.Optimizely.AIAssistant.Services;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.Json.Serialization;
using BlockData = EPiServer.Core.BlockData;

namespace Talrinix.Optimizely.AIAssistant.Models
{
    public enum ChatAction
    {
        None,
        ContentAttached,
        ContextChanged,
        InitContext,
        InitContextWithAssistant,
        Chat,
        Agent
    }

    internal interface IAIRequest : IAIAuth
    {
        string UI { get; set; }
    }

    internal interface IAIAuth
    {
        string CorrelationId { get; }
        string ReferringUrl { get; }
        string UserName { get; }
    }
}
