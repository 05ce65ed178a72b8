"""Stand-in for the SDK's servers: the account API (/api/sdk/v2/...), the app logs
(/api/AppLog/...), the analytics and third-party reporters (/report/...) and the pay page
(the pay host). Loaded by server.py.

Accounts, captcha codes and sessions are kept in memory. A captcha code is made per
request and handed back in the reply's message, as a debug server does. Tokens are HS256 JWTs
with the claims the SDK reads. Business errors come as a non-zero errorCode with HTTP 200.
The pay page answers unpaid, whatever its query says.
Account API requests are recorded like the logs, so a test can see which were made.
POST /_stub/set changes the appsetting fields, token lifetimes or the anti-addiction answer.
"""
import base64
import hashlib
import hmac
import json
import os
import random
import threading
import time
import urllib.parse
import uuid

HERE = os.path.dirname(os.path.abspath(__file__))
SECRET = os.urandom(32)
LOCK = threading.RLock()

# Error codes the SDK acts on (see the client's callbacks).
ERR_NEED_MOBILE = 2            # login refused until a phone is bound
ERR_WRONG_PASSWORD = 1001
ERR_NO_SECURE_PHONE = 1002     # find password: the account has no phone
ERR_ACCOUNT_EXISTS = 1003      # register: name taken; bind old account: go to the password page
ERR_PHONE_USED = 1004          # bind phone: the phone belongs to another account
ERR_CAPTCHA = 1005
ERR_BAD_REQUEST = 1006
ERR_REALNAME = 1007
ERR_TOKEN = 403
ERR_TIME_USED_UP = 1080
ERR_FORBIDDEN_HOURS = 1081
ERR_NO_ACCOUNT = -1051

STATE = {
    "config": json.load(open(os.path.join(HERE, "appsetting.json"), encoding="utf-8")),
    "access_ttl": 7200,
    "refresh_ttl": 30 * 86400,
    "addiction": {"errorCode": 0, "message": "", "RemainTime": 7200, "TotalTime": 7200},
}
USERS = {}        # user id -> user
SESSIONS = {}     # refresh id -> user id
CAPTCHAS = {}     # (target, type) -> code


def b64url(data):
    return base64.urlsafe_b64encode(data).rstrip(b"=").decode("ascii")


def jwt_encode(claims):
    head = b64url(json.dumps({"alg": "HS256", "typ": "JWT"}).encode())
    body = b64url(json.dumps(claims, separators=(",", ":")).encode())
    sig = hmac.new(SECRET, (head + "." + body).encode("ascii"), hashlib.sha256).digest()
    return head + "." + body + "." + b64url(sig)


def jwt_decode(token):
    """The claims of a token this server signed, or None."""
    try:
        head, body, sig = token.split(".")
        want = hmac.new(SECRET, (head + "." + body).encode("ascii"), hashlib.sha256).digest()
        if not hmac.compare_digest(b64url(want), sig):
            return None
        return json.loads(base64.urlsafe_b64decode(body + "=" * (-len(body) % 4)))
    except (ValueError, AttributeError):
        return None


def unb64(text):
    try:
        return base64.b64decode(text or "").decode("utf-8")
    except ValueError:
        return ""


def new_user(**fields):
    uid = str(100000 + len(USERS) + 1)
    user = {"id": uid, "account": "", "password": None, "mobile": "", "visitor": False,
            "realname": "", "idnumber": "", "realNameStatus": 0, "noneKid": 0, "device": "",
            "new": True}
    user.update(fields)
    USERS[uid] = user
    return user


def find_user(key, value):
    for user in USERS.values():
        if value and user.get(key) == value:
            return user
    return None


def login_entity(user):
    now = int(time.time())
    rid = uuid.uuid4().hex
    SESSIONS[rid] = user["id"]
    access = jwt_encode({
        "UserId": user["id"], "UserName": user["account"] or user["mobile"] or ("visitor" + user["id"]),
        "IsVisitor": user["visitor"], "IsBindMobile": bool(user["mobile"]),
        "IsPassWord": user["password"] is not None, "RealNameStatus": user["realNameStatus"],
        "NoneKid": user["noneKid"], "MobileNumber": user["mobile"],
        "IsNewUser": "true" if user["new"] else "false", "exp": now + STATE["access_ttl"]})
    refresh = jwt_encode({"RefreshId": rid, "nbf": now, "exp": now + STATE["refresh_ttl"],
                          "iss": "stand-in", "aud": "sdk"})
    user["new"] = False
    return {"accessToken": access, "refreshToken": refresh, "realName": user["realname"],
            "mobile": user["mobile"]}


def ok(result, message="success"):
    return {"result": result, "errorCode": 0, "message": message}


def fail(code, message):
    return {"result": None, "errorCode": code, "message": message}


def bearer_user(handler):
    auth = handler.headers.get("Authorization") or ""
    claims = jwt_decode(auth[7:]) if auth.startswith("Bearer ") else None
    if not claims or claims.get("exp", 0) < time.time():
        return None
    return USERS.get(claims.get("UserId"))


def make_captcha(target, kind):
    code = "%06d" % random.randint(0, 999999)
    CAPTCHAS[(target, kind)] = code
    return ok("", code)


def take_captcha(target, kind, code):
    if code and CAPTCHAS.get((target, kind)) == code:
        del CAPTCHAS[(target, kind)]
        return True
    return False


def age_of(idnumber):
    born = time.strptime(idnumber[6:14], "%Y%m%d")
    now = time.localtime()
    return now.tm_year - born.tm_year - ((now.tm_mon, now.tm_mday) < (born.tm_mon, born.tm_mday))


def merge_visitor(visitor, user):
    """Binds a visitor's session to an existing account."""
    for rid, uid in list(SESSIONS.items()):
        if uid == visitor["id"]:
            SESSIONS[rid] = user["id"]


def account_api(handler, cmd, query, body):
    q = {k: v[0] for k, v in query.items()}
    if cmd == "appsetting":
        return ok(STATE["config"])
    if cmd == "accounts/action/exist":
        return ok(find_user("account", q.get("account")) is not None)
    if cmd == "accounts/action/login/account":
        user = find_user("account", body.get("account"))
        if user is None:
            return fail(ERR_NO_ACCOUNT, "账号不存在")
        if user["password"] != unb64(body.get("password")):
            return fail(ERR_WRONG_PASSWORD, "密码错误")
        return ok(login_entity(user))
    if cmd == "accounts/action/register/account":
        account, password = body.get("account"), unb64(body.get("password"))
        if not account or not password:
            return fail(ERR_BAD_REQUEST, "账号或密码不能为空")
        if find_user("account", account):
            return fail(ERR_ACCOUNT_EXISTS, "账号已存在")
        visitor = bearer_user(handler) if body.get("isbind") else None
        if body.get("isbind") and (visitor is None or not visitor["visitor"]):
            return fail(ERR_TOKEN, "登录已失效")
        if visitor:
            visitor.update(account=account, password=password, visitor=False)
            return ok(login_entity(visitor))
        return ok(login_entity(new_user(account=account, password=password)))
    if cmd == "accounts/action/login/visitor":
        device = q.get("uuid", "")
        user = find_user("device", device) if device else None
        user = user if user and user["visitor"] else new_user(visitor=True, device=device)
        return ok(login_entity(user))
    if cmd == "accounts/action/login/mobile":
        mobile = unb64(body.get("mobile"))
        if not take_captcha(mobile, 1, body.get("captcha")):
            return fail(ERR_CAPTCHA, "验证码错误")
        user = find_user("mobile", mobile)
        visitor = bearer_user(handler) if body.get("isbind") else None
        if user is None and visitor is not None and visitor["visitor"]:
            visitor.update(mobile=mobile, visitor=False)
            user = visitor
        return ok(login_entity(user or new_user(mobile=mobile)))
    if cmd == "captchas/action/send":
        mobile, kind = unb64(body.get("mobile")), int(body.get("captchatype") or 0)
        if len(mobile) != 11 or not mobile.isdigit():
            return fail(ERR_BAD_REQUEST, "手机号格式不正确")
        return make_captcha(mobile, kind)
    if cmd == "captchas/action/send/account":
        kind = int(body.get("captchatype") or 0)
        user = find_user("account", body.get("account"))
        if user is None:
            return fail(ERR_NO_ACCOUNT, "账号不存在")
        if not user["mobile"]:
            if kind == 3:
                return fail(ERR_ACCOUNT_EXISTS, "账号已存在，请输入密码")
            return fail(ERR_NO_SECURE_PHONE, "该账号未绑定安全手机")
        return make_captcha(user["account"], kind)
    if cmd == "captchas/action/check":
        kind, account = int(body.get("captchatype") or 0), body.get("account")
        if CAPTCHAS.get((account, kind)) != body.get("captcha"):
            return fail(ERR_CAPTCHA, "验证码错误")
        return ok("")
    if cmd == "profile/find/pwd":
        user = find_user("account", body.get("account"))
        if user is None:
            return fail(ERR_NO_ACCOUNT, "账号不存在")
        if not take_captcha(user["account"], 4, body.get("captcha")):
            return fail(ERR_CAPTCHA, "验证码错误")
        user["password"] = unb64(body.get("password"))
        return ok("")
    if cmd == "tokens/action/refresh":
        claims = jwt_decode(body.get("refreshtoken") or "")
        if not claims or claims.get("exp", 0) < time.time() or claims.get("RefreshId") not in SESSIONS:
            return fail(ERR_TOKEN, "登录已过期，请重新登录")
        user = USERS[SESSIONS[claims["RefreshId"]]]
        return ok(login_entity(user))
    user = bearer_user(handler)
    if user is None:
        return fail(ERR_TOKEN, "登录已失效")
    if cmd == "profile/change/pwd":
        user["password"] = unb64(body.get("password"))
        return ok("")
    if cmd == "profile/bind/mobile":
        mobile = unb64(body.get("mobile"))
        owner = find_user("mobile", mobile)
        if owner is not None and owner is not user:
            return fail(ERR_PHONE_USED, "该手机号已被绑定")
        if not take_captcha(mobile, 5, body.get("captcha")):
            return fail(ERR_CAPTCHA, "验证码错误")
        user["mobile"] = mobile
        return ok("")
    if cmd == "profile/bind/realname":
        name, number = unb64(body.get("realname")), unb64(body.get("identitynumber")).upper()
        if not name or len(number) != 18 or not number[:17].isdigit():
            return fail(ERR_REALNAME, "身份信息有误")
        try:
            age = age_of(number)
        except ValueError:
            return fail(ERR_REALNAME, "身份信息有误")
        user.update(realname=name, idnumber=number, realNameStatus=2, noneKid=0 if age >= 18 else 2)
        return ok("")
    if cmd in ("profile/bind/captcha", "profile/bind/pwd"):
        target = find_user("account", body.get("account"))
        if target is None:
            return fail(ERR_NO_ACCOUNT, "账号不存在")
        if cmd == "profile/bind/captcha" and not take_captcha(target["account"], 3, body.get("captcha")):
            return fail(ERR_CAPTCHA, "验证码错误")
        if cmd == "profile/bind/pwd" and target["password"] != unb64(body.get("password")):
            return fail(ERR_WRONG_PASSWORD, "密码错误")
        merge_visitor(user, target)
        return ok("")
    if cmd == "profile/prevent/addiction":
        a = STATE["addiction"]
        if a["errorCode"]:
            return fail(a["errorCode"], a["message"])
        return ok({"RemainTime": a["RemainTime"], "TotalTime": a["TotalTime"]})
    return None


def sdk_route(handler, method, url, body):
    cmd = url.path.split("/api/sdk/v2/", 1)[1]
    handler.record("sdk", handler.path, body.decode("utf-8", "replace"))
    try:
        data = json.loads(body.decode("utf-8")) if body else {}
    except ValueError:
        data = {}
    with LOCK:
        reply = account_api(handler, cmd, urllib.parse.parse_qs(url.query), data if isinstance(data, dict) else {})
    if reply is None:
        return False
    handler.send_json(reply)
    return True


def log_route(handler, method, url, body):
    kind = url.path.rsplit("/", 1)[-1]
    handler.record(kind, handler.path, body.decode("utf-8", "replace"))
    handler.send_json({"code": 0, "message": "ok"})
    return True


def report_route(handler, method, url, body):
    handler.record(url.path.split("/")[2] if url.path.count("/") > 1 else "report", handler.path,
                   body.decode("utf-8", "replace"))
    handler.send_json({"code": 0, "message": "ok"})
    return True


def pay_route(handler, method, url, body):
    if not url.netloc.startswith("m.pay.") or url.path not in ("", "/"):
        return False
    q = {k: v[0] for k, v in urllib.parse.parse_qs(url.query).items()}
    page = ("<html><head><meta charset=\"utf-8\"><title>支付</title></head><body>"
            "<p>订单 %s</p><p>金额 %s</p><p id=\"state\">未支付</p></body></html>"
            % (q.get("OrderNO", ""), q.get("money", "")))
    handler.send_body(200, page, "text/html; charset=utf-8")
    return True


def stub_route(handler, method, url, body):
    """Test controls: the appsetting fields, token lifetimes, anti-addiction answer."""
    data = json.loads(body.decode("utf-8")) if body else {}
    with LOCK:
        if url.path == "/_stub/set":
            STATE["config"].update(data.get("config", {}))
            STATE["addiction"].update(data.get("addiction", {}))
            for key in ("access_ttl", "refresh_ttl"):
                if key in data:
                    STATE[key] = data[key]
            handler.send_json(ok(STATE["config"]))
        else:
            return False
    return True


ROUTES = [
    ("/api/sdk/v2/", sdk_route),
    ("/api/AppLog/", log_route),
    ("/report/", report_route),
    ("/_stub/", stub_route),
    ("/", pay_route),
]
