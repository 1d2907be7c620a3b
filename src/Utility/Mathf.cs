/*
 * Rounds a float to the nearest int with Math.Round's default to-even midpoint rule, so 2.5 gives
 * 2 and 3.5 gives 4.
 */
using System;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Serialization;
using DearImGuiInjection;
using PrincessStudioDefinition.Config;
using PrincessStudioDefinition.Models;
using PrincessStudioDefinition.Models.Db;

namespace PrincessStudioDefinition.Utility;

public static class Mathf
{
    public static int RoundToInt(float f)
    {
        return (int)Math.Round(f);
    }
}
