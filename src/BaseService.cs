/*
 * Base for services, exposing one static header dictionary shared by every service instance and
 * subclass.
 */
using System.Collections.Generic;

public class BaseService
{
    private static readonly Dictionary<string, string> _defaultRequestHeaders = new Dictionary<string, string>();

    public static Dictionary<string, string> DefaultRequestHeaders
    {
        get { return _defaultRequestHeaders; }
    }
}
