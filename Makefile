# make test: builds the Windows stand-in, the program and its tests, and runs the tests under Xvfb.
# make start [ARGS="config" | ARGS="close" | ARGS="close silent"]: runs the program on $DISPLAY.
STUBS = $(CURDIR)/stubs/build
NUGET = $(or $(NUGET_PACKAGES),$(HOME)/.nuget/packages)
MONO = env LD_LIBRARY_PATH=$(STUBS) MONO_IOMAP=all mono
CFLAGS = -shared -fPIC -Wall -O2

build:
	mkdir -p $(STUBS)
	gcc $(CFLAGS) -o $(STUBS)/libuser32.so stubs/user32.c -lX11
	gcc $(CFLAGS) -o $(STUBS)/libGDI32.so stubs/gdi32.c -lX11 -lgdiplus
	gcc $(CFLAGS) -o $(STUBS)/libdwmapi.so stubs/dwmapi.c
	ln -sf libdwmapi.so $(STUBS)/libDwmApi.so
	dotnet build tests/AeroRainbow.Tests

test: build
	xvfb-run -a $(MONO) $(NUGET)/xunit.runner.console/2.9.3/tools/net48/xunit.console.exe \
		tests/AeroRainbow.Tests/bin/Debug/net48/AeroRainbow.Tests.dll

start: build
	$(MONO) src/AeroRainbow/bin/Debug/net48/AeroRainbow.exe $(ARGS)

.PHONY: build test start
