/*
 * Contract for sending an exception to an error log along with a list of string tags.
 */
using System;
using System.Collections.Generic;

namespace QuadeVio.Catalyst.Infrastructure.V1.Bootstrap
{
   public interface IErrorLogging
   {
       void Send(Exception exception, List<string> tags);
   }
}
