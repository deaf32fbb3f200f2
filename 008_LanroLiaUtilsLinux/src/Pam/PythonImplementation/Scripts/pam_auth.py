#!/usr/bin/env python3
# Checks a user's password through Linux-PAM (service "passwd", as PamProvider does).
# Standard input: the user name and the password, each base64-encoded, one a line. Prints True or False.
import base64, ctypes, ctypes.util, sys


class PamMessage(ctypes.Structure):
    _fields_ = [("msg_style", ctypes.c_int), ("msg", ctypes.c_char_p)]


class PamResponse(ctypes.Structure):
    _fields_ = [("resp", ctypes.c_char_p), ("resp_retcode", ctypes.c_int)]


CONV_FUNC = ctypes.CFUNCTYPE(ctypes.c_int, ctypes.c_int, ctypes.POINTER(ctypes.POINTER(PamMessage)),
                             ctypes.POINTER(ctypes.POINTER(PamResponse)), ctypes.c_void_p)


class PamConv(ctypes.Structure):
    _fields_ = [("conv", CONV_FUNC), ("appdata_ptr", ctypes.c_void_p)]


PAM_PROMPT_ECHO_OFF = 1
libc = ctypes.CDLL(ctypes.util.find_library("c"))
libc.calloc.restype = ctypes.c_void_p
libc.strdup.restype = ctypes.c_void_p
libpam = ctypes.CDLL(ctypes.util.find_library("pam"))


def authenticate(user, password):
    if user == "root":
        return False

    def conv(count, messages, responses, _):
        answers = libc.calloc(count, ctypes.sizeof(PamResponse))
        responses[0] = ctypes.cast(answers, ctypes.POINTER(PamResponse))
        for i in range(count):
            if messages[i].contents.msg_style == PAM_PROMPT_ECHO_OFF:
                responses[0][i].resp = ctypes.cast(libc.strdup(password.encode()), ctypes.c_char_p)
        return 0

    handle = ctypes.c_void_p()
    pam_conv = PamConv(CONV_FUNC(conv), None)
    status = libpam.pam_start(b"passwd", user.encode(), ctypes.byref(pam_conv), ctypes.byref(handle))
    if status == 0:
        status = libpam.pam_authenticate(handle, 0)
    if status == 0:
        status = libpam.pam_acct_mgmt(handle, 0)
    libpam.pam_end(handle, status)
    return status == 0


if __name__ == "__main__":
    name, secret = (base64.b64decode(a).decode() for a in sys.stdin.read().split()[:2])
    print(authenticate(name, secret))
