/*
 * A plain exception type whose three constructors forward directly to Exception's.
 */
using System;

public class  GameException: Exception {

public GameException() : base() {
}

public GameException(string message)
: base(message) {

}

public GameException(string message, Exception innerException)
: base(message, innerException) {
}

}
