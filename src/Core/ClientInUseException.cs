using System;

namespace ZalteTro.Core;

/// <summary>
/// The client must be replaced while it runs; the message is shown as it is.
/// </summary>
internal sealed class ClientInUseException() : Exception("Gra jest uruchomiona - zamknij ją, aby zaktualizować klienta.");
