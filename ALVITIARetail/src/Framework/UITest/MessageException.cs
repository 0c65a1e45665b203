/*
 * Exception whose message Worker returns unchanged as the response error text.
 */
using System;

namespace Framework.UITest {
  public class MessageException : Exception {
    public MessageException(string message) : base(message) {}
  }
}
