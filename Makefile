# make: builds AppMonitor and the stand-ins; make test: builds and runs the tests; make run: starts AppMonitor
XVFB = $$([ -n "$$DISPLAY" ] || echo xvfb-run -a)
STANDINS = MONO_REGISTRY_PATH=$(CURDIR)/bin/registry LD_LIBRARY_PATH=$(CURDIR)/bin

build:
	xbuild /nologo /verbosity:quiet AppMonitor.csproj
	gcc -shared -fPIC -O2 -Wall -o bin/libkernel32.so stubs/kernel32.c
	rm -rf bin/registry && cp -r stubs/registry bin/registry

test: build
	xbuild /nologo /verbosity:quiet tests/AppMonitor.Tests.csproj
	# the runner beside the tests, so that the program's folder (Application.StartupPath) holds AppMonitor.exe;
	# without NUnit's legacy exception policy, so that an exception on the program's own threads ends the run as it ends the program
	cp /usr/lib/nunit/nunit-console.exe tests/bin/
	sed '/legacyUnhandledExceptionPolicy/d' /usr/lib/nunit/nunit-console.exe.config > tests/bin/nunit-console.exe.config
	data=$$(mktemp -d) && $(STANDINS) XDG_DATA_HOME=$$data xvfb-run -a \
		mono tests/bin/nunit-console.exe -nologo -noshadow -noresult tests/bin/AppMonitor.Tests.dll; \
		status=$$?; rm -rf $$data; exit $$status

run: build
	rm -f bin/ldu.tty; python3 stubs/ldu.py $(UNITS) > bin/ldu.tty & trap "kill $$!" EXIT; \
	while [ ! -s bin/ldu.tty ]; do sleep 0.1; done; \
	COM1=$$(cat bin/ldu.tty) FONTCONFIG_FILE=$(CURDIR)/stubs/fonts.conf $(STANDINS) $(XVFB) mono bin/AppMonitor.exe

.PHONY: build test run
