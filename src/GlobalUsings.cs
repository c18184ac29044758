// The files that use ErrorType and OvenType import no namespace.
global using Didaccino;
global using Didaccino.CS.Protocol;
